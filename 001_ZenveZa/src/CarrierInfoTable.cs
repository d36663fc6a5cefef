/*
 * Maps one carrier row per inspection, with driver, carrier and date fields stored as plain
 * strings. InspectionId links it back to its inspection, and InspectionsTable loads and cascades
 * it through its one-to-one CarrierInfo relation.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ZenveZa
{
    [Table("CarrierInfoTable")]
    public class CarrierInfoTable:SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int CarrierId { get; set; }

        public string DriverName { get; set; }
        public string CarrierName { get; set; }
        public string DriverContactNumber { get; set; }
        public string PickUpDate { get; set; }
        public string EDelivaryDate { get; set; }
        public string DelivaryDate { get; set; }

        [ForeignKey(typeof(InspectionsTable))]
        public int InspectionId { get; set; }

    }
}
