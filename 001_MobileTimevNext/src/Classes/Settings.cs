namespace MobileTime_vNext
{
    /// <summary>
    /// Run-time settings read by the status sync and the pages.
    /// </summary>
    public static class Settings
    {
        public static string AuthToken => App.AuthToken;
        public static double MobileLatitude => App.CurrentPosition?.Latitude ?? 0;
        public static double MobileLongitude => App.CurrentPosition?.Longitude ?? 0;
        /// <summary>
        /// Milliseconds that must pass after StatusChecker.SyncTime before a sync runs.
        /// </summary>
        public static int SyncTime = 0;
        /// <summary>
        /// Minutes the next-due marker advances after a sync.
        /// </summary>
        public static int SyncFrequency = 5;
    }
}
