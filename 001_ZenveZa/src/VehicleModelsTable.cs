/*
 * Maps a model name that belongs to a make through the NOT NULL VehicleMakeId foreign key into
 * VehicleMakesTables.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ZenveZa
{
    [Table("VehicleModelsTable")]
    public class VehicleModelsTable : SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        [NotNull]
        public string Model { get; set; }
        [NotNull]
        [ForeignKey(typeof(VehicleMakesTables))]
        public int VehicleMakeId { get; set; }
    }
}
