namespace ZenveZa
{
    /// <summary>
    /// Landing screen validator.
    /// </summary>
    public class LandingScreenValidator : Validator
    {
        /// <summary>
        /// Validate the specified inspectionModel.
        /// </summary>
        /// <returns>The validate.</returns>
        /// <param name="inspectionModel">Inspection model.</param>
        public bool Validate(InspectionsTable inspectionModel)
        {
            if (string.IsNullOrWhiteSpace(inspectionModel.OrderId))
            {
                ErrorMessage = "Validator_Landing_EmptyOrderId";
            }
            // Passes when no error key has been set on this instance.
            return string.IsNullOrWhiteSpace(ErrorMessage);
        }
    }
}
