/*
 * Describes a chat contact that is kept as a row in a local SQLite table and filled by
 * RalnoDorStore, which sets the name, PIN, phone, status, email, status time, zone and dot image;
 * the other fields are plain storage. The name, dot image and status time feed the read-only
 * values at the end, which are worked out on each read and never stored.
 */
using System;
using Xamarin.Forms;

namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A chat contact.
    /// </summary>
    public class Contact
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }


        private string _PIN;
        public string PIN
        {
            get { return _PIN; }
            set { _PIN = value; }
        }


        /// <summary>
        /// Nullable so that contacts without timestamps can be stored.
        /// </summary>
        private DateTime? _DateCreated;
        public DateTime? DateCreated
        {
            get { return _DateCreated; }
            set { _DateCreated = value; }
        }

        private DateTime? _DateModified;
        public DateTime? DateModified
        {
            get { return _DateModified; }
            set { _DateModified = value; }
        }

        private string _Address;
        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }

        private string _City;
        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        private string _State;
        public string State
        {
            get { return _State; }
            set { _State = value; }
        }

        private string _Zip;
        public string Zip
        {
            get { return _Zip; }
            set { _Zip = value; }
        }

        private string _Company;
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        private string _Verified;
        public string Verified
        {
            get { return _Verified; }
            set { _Verified = value; }
        }

        private string _Relation;
        public string Relation
        {
            get { return _Relation; }
            set { _Relation = value; }
        }

        private string _PhoneNumber;
        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }

        private string _Status;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        private string _Email;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        /// <summary>
        /// Taken from the service as given. No time zone conversion is applied here; the zone is
        /// kept as text in TimeZone.
        /// </summary>
        private DateTime? _StatusChangeTime;
        /// <summary>
        /// CurrentStatusDuration subtracts this from DateTime.Now and truncates to whole seconds: a
        /// change 90.7 s ago gives 90, a null value gives 0 and a later time gives a negative
        /// count.
        /// </summary>
        public DateTime? StatusChangeTime
        {
            get { return _StatusChangeTime; }
            set { _StatusChangeTime = value; }
        }

        private string _TimeZone;
        public string TimeZone
        {
            get { return _TimeZone; }
            set { _TimeZone = value; }
        }

        /// <summary>
        /// Set to the green or red dot image by RalnoDorStore.
        /// </summary>
        private FileImageSource _ContactAvailabilityImage;
        /// <summary>
        /// The image is not a column, so a contact read back from the local table has it null, and
        /// CurrentStatusLogoId is null until the image is set again.
        /// </summary>
        [SQLite.Ignore]
        public FileImageSource ContactAvailabilityImage
        {
            get { return _ContactAvailabilityImage; }
            set { _ContactAvailabilityImage = value; }
        }

        /// <summary>
        /// The contact's row id in the local contact table (App.Database).
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int myContactId { get; set; }
        /// <summary>
        /// Text before the first space: "Ann Lee Smith" gives "Ann", "Ann" gives "Ann", and " Ann"
        /// gives an empty string; a null name gives null.
        /// </summary>
        public string FirstName => _Name?.Split(' ')[0];
        /// <summary>
        /// The rest after FirstName, trimmed: "Ann Lee Smith" gives "Lee Smith" and a one-word name
        /// gives an empty string; a null name stops at ?. so FirstName is never read.
        /// </summary>
        public string LastName => _Name?.Substring(FirstName.Length).Trim();
        /// <summary>
        /// The dot's file name, such as redDot.png, or null when no image is set.
        /// </summary>
        public string CurrentStatusLogoId => _ContactAvailabilityImage?.File;
        /// <summary>
        /// Seconds since the status last changed.
        /// </summary>
        public int CurrentStatusDuration => (int)(DateTime.Now - (_StatusChangeTime ?? DateTime.Now)).TotalSeconds;
    }
}
