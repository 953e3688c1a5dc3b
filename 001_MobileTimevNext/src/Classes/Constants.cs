namespace MobileTime_vNext
{
    /// <summary>
    /// Addresses and names shared by the REST stores. Computed from App's server settings each
    /// time they are read, so a changed setting is seen at once.
    /// </summary>
    public static class Constants
    {
        public static string RestUrl => App.VNEXTSERVERPATH;
        public static string AuthToken => App.AuthToken;
        public static string BearerToken => App.AuthToken;
        public static string GetRalnoDorWithOrderString(Models.Contact contact) => "GetPhoneBook/" + System.Uri.EscapeDataString(contact?.Name ?? "") + "?$orderby=Name";
    }
}
