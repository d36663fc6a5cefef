namespace ZenveZa
{
    /// <summary>
    /// Carrier info validator.
    /// </summary>
    public class CarrierInfoValidator : Validator
    {
        /// <summary>
        /// The delivery date as picked in the screen. It is checked for emptiness in place of the
        /// model's date fields.
        /// </summary>
        string vDateValue = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZenveZa.CarrierInfoValidator"/> class.
        /// </summary>
        /// <param name="dateLable">Date lable.</param>
        /// <param name="dateValue">Date value.</param>
        public CarrierInfoValidator(string dateLable, string dateValue)
        {
            vDateValue = dateValue;
        }

        /// <summary>
        /// Validate the specified _carrierInforModel and orderStatus.
        /// </summary>
        /// <returns>The validate.</returns>
        /// <param name="_carrierInforModel">Carrier infor model.</param>
        /// <param name="orderStatus">Order status.</param>
        public bool Validate(CarrierInfoTable _carrierInforModel, int orderStatus)
        {
            if (string.IsNullOrWhiteSpace(_carrierInforModel.PickUpDate))
            {
                ErrorMessage = "Validator_Carrier_EmptyPicupDate";
            }
            else if (string.IsNullOrWhiteSpace(vDateValue))
            {
                // Order status 0 means an estimated delivery date is expected. Any other status
                // means an actual delivery date is expected.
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
                // DateTime.Parse uses the current culture and throws on text it cannot read.
                var fromDate = System.DateTime.Parse(_carrierInforModel.PickUpDate);

                if (orderStatus == (int)InspectionStatus.Pickup)
                {
                    // Compares against EDelivaryDate, so the caller must have copied the picked
                    // date into the model first.
                    var toDate = System.DateTime.Parse(_carrierInforModel.EDelivaryDate);

                    // The same day on both sides passes, because only a pickup strictly later than
                    // delivery fails.
                    if (fromDate > toDate)
                    {
                        ErrorMessage = "Validator_Carrier_LargePickupDate";
                    }
                }
                else
                {
                    var toDate = System.DateTime.Parse(_carrierInforModel.DelivaryDate);

                    if (fromDate > toDate)
                    {
                        ErrorMessage = "Validator_Carrier_LargePickupDateD";
                    }
                }
            }
            // Success means no message was set. ErrorMessage holds a resource key, not the final
            // text.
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
            if (string.IsNullOrWhiteSpace(vDateValue))
            {
                ErrorMessage = "Validator_Carrier_EmptyDeliveryDate";
            }
            return string.IsNullOrWhiteSpace(ErrorMessage);
        }
    }
}
