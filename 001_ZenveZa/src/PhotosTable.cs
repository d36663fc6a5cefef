/*
 * Maps a photo row linked through InspectionPhotoMapId to a row of InspectionPhotosTable. It holds
 * location, file path, note and geotag fields, and its only timestamps are the inherited created
 * and modified dates.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ZenveZa
{
    [Table("PhotosTable")]
    public class PhotosTable:SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int PhotoId { get; set; }
        public string LocationName { get; set; }
        public int LocationType { get; set; }
        public string FilePath { get; set; }
        public string Note { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string CityName { get; set; }
        public int InspectionType { get; set; }
        [ForeignKey(typeof(InspectionPhotosTable))]
        public int InspectionPhotoMapId { get; set; }
    }
}
