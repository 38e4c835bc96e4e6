namespace Net.Tortevik.Destination.License
{
    /// <summary>
    /// The names of the licence levels, from 0 up.
    /// </summary>
    public static class LicenseProvider
    {
        private static readonly string[] Names = { "Free", "Standard", "Professional", "Enterprise" };

        public static string GetLicenseName(int level)
        {
            return level >= 0 && level < Names.Length ? Names[level] : level.ToString();
        }
    }
}
