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
        /// <summary>
        /// Message that hands a picked customer to the asset list, which opens a new asset for it.
        /// </summary>
        public const string MessagingCenterCustomerSelected = "MessagingCenterCustomerSelected";
        /// <summary>
        /// Milliseconds between two status-driven refreshes of the mileage page: one status sync period.
        /// </summary>
        public static int REFRESH_VEHICLE_MILEAGE_RATE => Settings.SyncFrequency * 60000;
        /// <summary>
        /// The worker's status (UserStatus.WorkStatus), in the order of Models.Status.
        /// </summary>
        public enum TimeStatus { Unavailable, Available, Busy }
        public static string GetRalnoDorWithOrderString(Models.Contact contact) => "GetPhoneBook/" + System.Uri.EscapeDataString(contact?.Name ?? "") + "?$orderby=Name";
    }
}
