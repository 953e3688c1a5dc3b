namespace MobileTime_vNext
{
    /// <summary>
    /// Facts about this build of the app.
    /// </summary>
    public static class Info
    {
#if DEBUG
        public const string BUILD_MODE = "Debug";
#else
        public const string BUILD_MODE = "Release";
#endif
    }
}
