namespace Net.Tortevik.BackupCore.License
{
    /// <summary>
    /// The licence types.
    /// </summary>
    public enum LicenseType
    {
        Free
    }
}
