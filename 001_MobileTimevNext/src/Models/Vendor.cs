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

    }
}
