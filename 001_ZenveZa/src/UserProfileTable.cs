/*
 * Maps the user profile row. IsGeoTagging starts true for a new profile, and App.UpdateUserGeoTag
 * sets it to match App.IsGeoTagging.
 */
using SQLite;
namespace ZenveZa
{
    [Table("UserProfileTable")]
    public class UserProfileTable:SACTableModel
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }

        private bool _isGeoTagging = true;
        public bool IsGeoTagging
        {
            get { return _isGeoTagging; }
            set { _isGeoTagging = value; }
        }
    }
}
