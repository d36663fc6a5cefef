/*
 * Maps a vehicle make tied to a vehicle by VehicleId, with a one-to-one link to a
 * VehicleModelsTable row that has no cascade operations set.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ZenveZa
{
    [Table("VehicleMakesTables")]
    public class VehicleMakesTables : SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        [NotNull]
        public string Make { get; set; }

        [ForeignKey(typeof(VehicleInfoTable))]
        public int VehicleId { get; set; }

        [OneToOne]
        public VehicleModelsTable VehicleModel { get; set; }
    }
}
