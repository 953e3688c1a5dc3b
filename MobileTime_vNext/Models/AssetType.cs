namespace MobileTime_vNext.Models
{
    /// <summary>
    /// An asset type: its id and name.
    /// </summary>
    public class AssetType
    {
        public int Id { get; set; }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
