/*
 * Maps one photo or note cell of an inspection, tied by foreign keys to both its inspection and a
 * vehicle. VehicleInfoTable's one-to-many InspectionPhotos relation loads and cascades these rows
 * by VehicleId. Position, capture date, file path and geotag fields sit on the same row.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ZenveZa
{
    [Table("InspectionPhotosTable")]
    public class InspectionPhotosTable:SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int InspectionPhotoId { get; set; }
        [ForeignKey(typeof(InspectionsTable))]
        public int InspectionId { get; set; }

        [ForeignKey(typeof(VehicleInfoTable))]
        public int VehicleId { get; set; }

        public string LocationName { get; set; }
        public int LocationType { get; set; }
        public string PhotoDate { get; set; }
        /// <summary>
        /// Defaults to Photo and Note to "Note" when a row is built in code, unless a caller overrides
        /// them.
        /// </summary>
        private int _cellType = (int)ZenveZa.CellType.Photo;
        /// <summary>
        /// Stored as an int; values are ZenveZa.CellType members cast to int, as the field's
        /// default shows.
        /// </summary>
        public int CellType
        {
            get
            {
                return _cellType;
            }
            set
            {
                _cellType = value;
            }
        }
        public string FilePath { get; set; }

        private string _note = "Note";
        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
            }
        }
        /// <summary>
        /// MigrateDatabase creates this table's columns by hand with the same names as these
        /// properties, plus the two inherited date columns, so the two lists match.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string CityName { get; set; }
        public string State { get; set; }
        public int InspectionType { get; set; }
    }

}
