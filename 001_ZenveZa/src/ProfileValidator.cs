namespace ZenveZa
{

    /// <summary>
    /// Profile validator.
    /// </summary>
    public class ProfileValidator : Validator
    {

        /// <summary>
        /// Validate the specified _userProfielModel.
        /// </summary>
        /// <returns>The validate.</returns>
        /// <param name="_userProfielModel">User profiel model.</param>
        public bool Validate(UserProfileTable _userProfielModel)
        {
            ErrorMessage = null;
            if (string.IsNullOrWhiteSpace(_userProfielModel.FirstName))
            {
                ErrorMessage = "Validator_Profile_EmptyFirstName";
            }
            else if (string.IsNullOrWhiteSpace(_userProfielModel.LastName))
            {
                ErrorMessage = "Validator_Profile_EmptyLastName";
            }

            // Passes when neither name is blank.
            return string.IsNullOrWhiteSpace(ErrorMessage);
        }
    }
}
