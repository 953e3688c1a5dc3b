namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A vendor name paired with its numeric ID.
    /// </summary>
    public class Vendor
    {
        string _name;
        public string Name { get
            {
                return _name;
            }set
            {
                _name = value;
            } }
        int _nameID;
        public int NameID
        {
            get
            {
                return _nameID;
            }
            set
            {
                _nameID = value;
            }
        }

        public System.DateTime DateCreated { get; set; }
        public System.DateTime DateModified { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        /// <summary>
        /// Miles from the position the search was made at.
        /// </summary>
        public double MiFromCurrent { get; set; }
        /// <summary>
        /// Reference.VendorRelationType: a vendor, or a customer's contact (apCustomerId).
        /// </summary>
        public string RelationType { get; set; } = "";
        public int apCustomerId { get; set; }
        public bool byPass { get; set; }

    }
}
