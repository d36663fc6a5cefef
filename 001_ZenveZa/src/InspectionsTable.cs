/*
 * Maps one inspection order, the root of the data tree. Its carrier row and its vehicle list hang
 * off it through SQLite-Net Extensions relations with all cascade operations, so the WithChildren
 * calls in SACTableManipulations read, insert, update and delete them together. OrderId is unique,
 * so inserting a second row with the same order id fails.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;
namespace ZenveZa
{
    [Table("InspectionsTable")]
    public class InspectionsTable:SACTableModel
    {
        [PrimaryKey, AutoIncrement]
        public int InspectionId { get; set; }
        
        [Unique]
        public string OrderId { get; set; }
        public string PDFPath { get; set; }
        /// <summary>
        /// InspectionState starts at 0 for a row built in code; the column is NOT NULL.
        /// </summary>
        private int _inspectionState = 0;

        [NotNull]
        public int InspectionState
        {
            get
            {
                return _inspectionState;
            }
            set
            {
                _inspectionState = value;
            }
        }
        /// <summary>
        /// Starts at -1 for a row built in code, which is different from the 0 default of
        /// InspectionState.
        /// </summary>
        private int _orderStatus = -1;
        [NotNull]
        public int OrderStatus
        {
            get
            {
                return _orderStatus;
            }
            set
            {
                _orderStatus = value;
            }
        }
        public string FullOrderName { get; set; }
        public string IsEditMode { get; set; }
        public int EditItemId { get; set; }

        public int SaveAsDraftStatus { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public CarrierInfoTable CarrierInfo { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<VehicleInfoTable> VehicleInfo { get; set; }

    }
}
