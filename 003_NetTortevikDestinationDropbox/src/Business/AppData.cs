using System;
using System.Configuration;
using Net.Tortevik.Destination.Dropbox.Resources;

namespace Net.Tortevik.Destination.Dropbox.Business
{
    /// <summary>
    /// The Dropbox app's key and secret, read from the program's settings (appSettings
    /// DropboxAppKey and DropboxAppSecret).
    /// </summary>
    static class AppData
    {
        internal static string GetAppKey()
        {
            return GetSetting("DropboxAppKey");
        }

        internal static string GetAppSecret()
        {
            return GetSetting("DropboxAppSecret");
        }

        private static string GetSetting(string name)
        {
            var value = ConfigurationManager.AppSettings[name];
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(LocalStrings.AppKeyNotSetMessage);
            }
            return value;
        }
    }
}
