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
        /// <summary>
        /// The customer name the job list starts filtered by.
        /// </summary>
        public static string LastInput = "";
        /// <summary>
        /// Whether the worker may add jobs (the job list's and job search's Add job).
        /// </summary>
        public static bool IsJobRosterEnabled = true;
        /// <summary>
        /// Text colour of the mileage page's override field (white while overriding).
        /// </summary>
        public static Xamarin.Forms.Color OverrideTextColor = Xamarin.Forms.Color.Default;
    }
}
