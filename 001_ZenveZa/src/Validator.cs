namespace ZenveZa
{
    using System.Text.RegularExpressions;
    using ZenveZa.Helpers;

    /// <summary>
    /// Validator.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
		public string Title { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
		public string ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZenveZa.Validator"/> class.
        /// </summary>
		public Validator()
		{
			// Default alert title used when a validation failure is shown.
			Title = "Alert";
		}

        /// <summary>
        /// validate the email address.
        /// </summary>
        /// <returns><c>true</c>, if email was validated, <c>false</c> otherwise.</returns>
        /// <returns>The validate email.</returns>
        /// <param name="emailAddress">Email address.</param>
        public bool ValidateEmail(string emailAddress)
        {
            Regex regex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$");
            Match match = regex.Match(emailAddress);
            return match.Success;
        }

        /// <summary>
        /// Validate the phone number.
        /// </summary>
        /// <returns><c>true</c>, if phone number was validated, <c>false</c> otherwise.</returns>
        /// <returns>The validate phone number.</returns>
        /// <param name="phoneNumber">Phone number.</param>
        public bool ValidatePhoneNumber(string phoneNumber)
        {
            // Requires the prefix "+91", an optional dash or space, then exactly 10 digits. For
            // example "+91 9876543210" matches.
            Regex regex = new Regex("^(\\+91[\\-\\s]?)\\d{10}$");
            Match match = regex.Match(phoneNumber);
            return match.Success;
        }

        /// <summary>
        /// Gets the localized text for the specified resource key.
        /// </summary>
        /// <param name="index">Resource key.</param>
        public string this[string index]
        {
            get
            {
                // Returns null when the key is not in the resources.
                return Properties.Resources.ResourceManager.GetString(index);
            }
        }
    }
}
