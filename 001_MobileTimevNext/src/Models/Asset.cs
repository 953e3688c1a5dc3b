namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A write-only record; no property exposes a getter.
    /// </summary>
    public class Asset
    {
        private int _ID;
        public int ID
        {
            set { _ID = value; }
        }

        private string _Description;
        public string Description
        {
            set { _Description = value; }
        }

        private string _Customer;
        public string Customer
        {
            set { _Customer = value; }
        }

        private string _Location;
        public string Location
        {
            set { _Location = value; }
        }

        private string _TaskDescription;
        public string TaskDescription
        {
            set { _TaskDescription = value; }
        }

        private int _TaskID;
        public int TaskID
        {
            set { _TaskID = value; }
        }
    }
}
