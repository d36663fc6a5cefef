/*
 * Base class for every table class here, adding ModifiedDate and CreatedDate. Both are set to the
 * current UTC time whenever an object is constructed; GetLastestInsertedRecord sorts on
 * CreatedDate.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;
namespace ZenveZa
{
    public class SACTableModel
    {
        private DateTime _modifiedDate = DateTime.UtcNow;

        public DateTime ModifiedDate
        {
            get
            {
                return _modifiedDate;
            }
            set
            {
                _modifiedDate = value;
            }
        }

        private DateTime _createdDate = DateTime.UtcNow;

        public DateTime CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
            }
        }
    }
}
