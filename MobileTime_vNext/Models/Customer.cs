namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A customer address record with setter-only properties.
    /// </summary>
    public class Customer
    {
        private int _NameID;
        public int NameID
        {
            get { return _NameID; }
            set { _NameID = value; }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _LocationName;
        public string LocationName
        {
            get { return _LocationName; }
            set { _LocationName = value; }
        }

        private string _Address1;
        public string Address1
        {
            get { return _Address1; }
            set { _Address1 = value; }
        }

        private string _Address2;
        public string Address2
        {
            get { return _Address2; }
            set { _Address2 = value; }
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

        private string _Country;
        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// The vehicle the customer is tied to, and the user's location (unit of work) it came from.
        /// </summary>
        public int VehicleID { get; set; }
        public string UnitOfWorkID { get; set; }

        /// <summary>
        /// Takes the row's columns that name a member of the customer.
        /// </summary>
        public void ParseDataRow(System.Data.DataRow row) => CommonUtilities.ParseDataRow(row, this);
        /// <summary>
        /// The customer's state ("IN PROGRESS OPEN" takes charges), its jobs and its labor type.
        /// </summary>
        public string Status { get; set; } = "";
        public bool IsMultipleJobs { get; set; }
        [SQLite.Ignore]
        public Job[] jobs { get; set; }
        public int LaborType { get; set; }
    }
}
