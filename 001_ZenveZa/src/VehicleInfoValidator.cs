namespace ZenveZa
{
    /// <summary>
    /// Vehicle info validator.
    /// </summary>
    public class VehicleInfoValidator : Validator
    {
        /// <summary>
        /// The picked delivery date. Its emptiness is what is checked, as in CarrierInfoValidator.
        /// </summary>
        string vDateValue = "";
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZenveZa.VehicleInfoValidator"/> class.
        /// </summary>
        /// <param name="dateValue">Date value.</param>
        public VehicleInfoValidator(string dateValue)
        {
            vDateValue = dateValue;
        }

        /// <summary>
        /// Validate the specified _inspectionModel, _carrierInforModel, _vehicleInfoTable and orderStatus.
        /// </summary>
        /// <returns>The validate.</returns>
        /// <param name="_inspectionModel">Inspection model.</param>
        /// <param name="_carrierInforModel">Carrier infor model.</param>
        /// <param name="_vehicleInfoTable">Vehicle info table.</param>
        /// <param name="orderStatus">Order status.</param>
        public bool Validate(InspectionsTable _inspectionModel, CarrierInfoTable _carrierInforModel, VehicleInfoTable _vehicleInfoTable, int orderStatus)
        {
            if (string.IsNullOrWhiteSpace(_vehicleInfoTable.Make))
            {
                ErrorMessage = "Validator_Vehicle_EmptyMake";
            }
            else if (string.IsNullOrWhiteSpace(_vehicleInfoTable.Model))
            {
                ErrorMessage = "Validator_Vehicle_EmptyModel";
            }
            if (string.IsNullOrWhiteSpace(_carrierInforModel.PickUpDate))
            {
                ErrorMessage = "Validator_Carrier_EmptyPicupDate";
            }
            else if (string.IsNullOrWhiteSpace(vDateValue))
            {
                // Status 0 expects the estimated delivery date. Any other status expects the
                // actual delivery date.
                if (orderStatus == (int)InspectionStatus.Pickup)
                {
                    ErrorMessage = "Validator_Carrier_EmptyEDeliveryDate";
                }
                else
                {
                    ErrorMessage = "Validator_Carrier_EmptyDeliveryDate";
                }
            }
            else
            {
                // DateTime.Parse throws on unparseable text, so stored dates must be in a format
                // the current culture can read.
                var fromDate = System.DateTime.Parse(_carrierInforModel.PickUpDate);

                if (orderStatus == (int)InspectionStatus.Pickup)
                {
                    var toDate = System.DateTime.Parse(_carrierInforModel.EDelivaryDate);

                    if (fromDate > toDate)
                    {
                        ErrorMessage = "Validator_Carrier_LargePickupDate";
                    }
                }
                else
                {
                    var toDate = System.DateTime.Parse(_carrierInforModel.DelivaryDate);

                    // Equal dates pass. Only a pickup strictly after delivery fails.
                    if (fromDate > toDate)
                    {
                        ErrorMessage = "Validator_Carrier_LargePickupDateD";
                    }
                }
            }
            // True only when no key has been set.
            return string.IsNullOrWhiteSpace(ErrorMessage);
        }

        /// <summary>
        /// Validates the pending delivery.
        /// </summary>
        /// <returns><c>true</c>, if pending delivery was validated, <c>false</c> otherwise.</returns>
        /// <param name="_carrierInforModel">Carrier infor model.</param>
        /// <param name="orderStatus">Order status.</param>
        public bool ValidatePendingDelivery(CarrierInfoTable _carrierInforModel, int orderStatus)
        {
            // Checks only that some delivery date was picked.
            if (string.IsNullOrWhiteSpace(vDateValue))
            {
                ErrorMessage = "Validator_Carrier_EmptyDeliveryDate";
            }
            return string.IsNullOrWhiteSpace(ErrorMessage);
        }
    }
}
