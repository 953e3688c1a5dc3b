namespace MobileTime_vNext.Common
{
    /// <summary>
    /// Values shared by the whole run of the app.
    /// </summary>
    public static class CommonVariables
    {
        /// <summary>
        /// One id per app run; App creates it at start and keeps it across sign-outs.
        /// </summary>
        public static string SessionID;
        /// <summary>
        /// Title and button of the alerts that show an error.
        /// </summary>
        public static string ErrorMessage = "Error";
        public static string CloseMessage = "Close";
    }
}
