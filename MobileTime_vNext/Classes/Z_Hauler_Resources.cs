namespace Z_Hauler_Resources
{
    /// <summary>
    /// Holder of the hidden resource strings the code names. Their texts are not in the code, so
    /// each returns its own id.
    /// </summary>
    public static class AppResources
    {
        public static string __StringID__9 => nameof(__StringID__9);
    }
}
