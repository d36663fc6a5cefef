/*
 * Maps one vehicle of an inspection, linked by InspectionId. Make and Model are NOT NULL, so an
 * insert with either one null fails. Its photos load and cascade through the one-to-many
 * InspectionPhotos relation.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ZenveZa
{
    [Table("VehicleInfoTable")]
    public class VehicleInfoTable:SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int VehicleId { get; set; }
        [ForeignKey(typeof(InspectionsTable))]
        public int InspectionId { get; set; }
        [NotNull]
        public string Make { get; set; }
        [NotNull]
        public string Model { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<InspectionPhotosTable> InspectionPhotos { get; set; }

        public string FullVehicleName { get; set; }
    }
}
