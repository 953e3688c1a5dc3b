namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A write-only holder for an asset type name.
    /// </summary>
    public class AssetType
    {
        private string _Name;
        public string Name
        {
            set { _Name = value; }
        }
    }
}
