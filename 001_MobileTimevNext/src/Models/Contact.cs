using System;
using Xamarin.Forms;

namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A chat contact. The properties are setters only, so the UI cannot read them back through
    /// these members.
    /// </summary>
    public class Contact
    {
        private string _Name;
        public string Name
        {
            set { _Name = value; }
        }


        private string _PIN;
        public string PIN
        {
            set { _PIN = value; }
        }


        /// <summary>
        /// Nullable so that contacts without timestamps can be stored.
        /// </summary>
        private DateTime? _DateCreated;
        public DateTime? DateCreated
        {
            set { _DateCreated = value; }
        }

        private DateTime? _DateModified;
        public DateTime? DateModified
        {
            set { _DateModified = value; }
        }

        private string _Address;
        public string Address
        {
            set { _Address = value; }
        }

        private string _City;
        public string City
        {
            set { _City = value; }
        }

        private string _State;
        public string State
        {
            set { _State = value; }
        }

        private string _Zip;
        public string Zip
        {
            set { _Zip = value; }
        }

        private string _Company;
        public string Company
        {
            set { _Company = value; }
        }

        private string _Verified;
        public string Verified
        {
            set { _Verified = value; }
        }

        private string _Relation;
        public string Relation
        {
            set { _Relation = value; }
        }

        private string _PhoneNumber;
        public string PhoneNumber
        {
            set { _PhoneNumber = value; }
        }

        private string _Status;
        public string Status
        {
            set { _Status = value; }
        }

        private string _Email;
        public string Email
        {
            set { _Email = value; }
        }

        /// <summary>
        /// Taken from the service as given. No time zone conversion is applied here; the zone is
        /// kept as text in TimeZone.
        /// </summary>
        private DateTime? _StatusChangeTime;
        public DateTime? StatusChangeTime
        {
            set { _StatusChangeTime = value; }
        }

        private string _TimeZone;
        public string TimeZone
        {
            set { _TimeZone = value; }
        }

        /// <summary>
        /// Set to the green or red dot image by RalnoDorStore.
        /// </summary>
        private FileImageSource _ContactAvailabilityImage;
        public FileImageSource ContactAvailabilityImage
        {
            set { _ContactAvailabilityImage = value; }
        }
    }
}
