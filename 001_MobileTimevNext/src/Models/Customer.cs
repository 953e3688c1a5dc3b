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
            set { _NameID = value; }
        }

        private string _Name;
        public string Name
        {
            set { _Name = value; }
        }

        private string _LocationName;
        public string LocationName
        {
            set { _LocationName = value; }
        }

        private string _Address1;
        public string Address1
        {
            set { _Address1 = value; }
        }

        private string _Address2;
        public string Address2
        {
            set { _Address2 = value; }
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

        private string _Country;
        public string Country
        {
            set { _Country = value; }
        }
    }
}
