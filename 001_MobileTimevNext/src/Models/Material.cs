namespace MobileTime_vNext.Models
{
    /// <summary>
    /// Materials text recorded against a user ID.
    /// </summary>
    public class Material
    {
        private string _Materials;
        public string Materials
        {
            set { _Materials = value; }
        }

        private string _UserID;
        public string UserID
        {
            set { _UserID = value; }
        }

        private int _ID;
        public int ID
        {
            set { _ID = value; }
        }
    }
}
