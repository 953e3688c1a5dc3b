namespace MobileTime_vNext.Models
{
    /// <summary>
    /// One application claim as the claims service sends it.
    /// </summary>
    public class ClaimItem
    {
        public string Description { get; set; }
        public string Token { get; set; }
    }
}
