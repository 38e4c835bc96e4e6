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

        /// <summary>
        /// Read from the program's configuration file itself: under Mono, the mail relay's
        /// web-service client puts its own configuration in place of ConfigurationManager.AppSettings.
        /// </summary>
        private static string GetSetting(string name)
        {
            var setting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[name];
            var value = setting != null ? setting.Value : null;
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(LocalStrings.AppKeyNotSetMessage);
            }
            return value;
        }
    }
}
