/*
 * Holds the fixed catalog of backup destination kinds the program offers and the lookups over it.
 * The catalog is built once, lazily and under a lock, the first time Items is read, and is then
 * shared by every caller; both FindMetaData overloads go through that same list.
 * SelectConfigurations filters an existing set of configurations by type, and GetJobDescription is
 * a settable hook that stays null until some caller assigns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DestinationsProvider.Resources;
using Net.Tortevik.Destination.Core;

namespace DestinationsProvider
{
    public static class Destinations
    {
        #region -- Fields --

        /// <summary>
        /// Lock object guarding the one-time build of _items.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// volatile so a thread that sees a non-null value without taking the lock also sees the
        /// fully built list; null means not loaded yet.
        /// </summary>
        private static volatile List<DestinationMetaData> _items;

        /// <summary>
        /// Keys matched by FindMetaData(string) against ConfigurationKey; the comparison is exact
        /// and case-sensitive.
        /// </summary>
        public const string FolderDestinationMetaKey = "Folder";
        public const string FtpDestinationMetaKey = "FTP";
        public const string DropboxDestinationMetaKey = "Dropbox";
        public const string AmazonS3DestinationMetaKey = "AmazonS3";
        public const string SkyDriveDestinationMetaKey = "SkyDrive";
        public const string GoogleDriveDestinationMetaKey = "GoogleDrive";
        public const string BoxcomDestinationMetaKey = "Boxcom";
        public const string AzureStorageDestinationMetaKey = "AzureStorage";

        #endregion

        #region -- Properties --

        /// <summary>
        /// Double-checked lock: the outer test avoids locking once loaded, and the inner test stops
        /// two threads that both saw null from building the list twice. The list itself is
        /// returned, typed as IEnumerable.
        /// </summary>
        public static IEnumerable<DestinationMetaData> Items
        {
            get
            {
                if (_items == null)
                {
                    lock (SyncRoot)
                    {
                        if (_items == null)
                            _items = LoadDestinations();
                    }
                }
                return _items;
            }
        }

        #endregion

        #region -- Methods --

        /// <summary>
        /// Builds seven entries unconditionally and an eighth, AzureStorage, only when the
        /// runtime's major version is 4 or higher, so the catalog has 7 or 8 items. Each entry has
        /// an empty DestinationPath, so its assembly is looked up in the application base
        /// directory, and each is marked installed; the folder and FTP entries share one assembly
        /// file and differ by class name. LicenseLevel ranges from 0 to 3 across entries.
        /// </summary>
        private static List<DestinationMetaData> LoadDestinations()
        {
            var result = new List<DestinationMetaData>
            {
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "DestinationCore.dll",
                    Name = Strings.FolderDestinationName,
                    ShortDescription = Strings.FolderDestinationShortDescription,
                    Description = Strings.FolderDestinationDescription,
                    PictureFileName = "folder_dst_24",
                    IsInstalled = true,
                    ConfigurationKey = FolderDestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.Folder.FolderDestinationConfiguration",
                    LicenseLevel = 0
                },
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "DestinationCore.dll",
                    Name = Strings.FtpDestinationName,
                    ShortDescription = Strings.FtpDestinationShortDescription,
                    Description = Strings.FtpDestinationDescription,
                    PictureFileName = "ftp_dst_24",
                    IsInstalled = true,
                    ConfigurationKey = FtpDestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.FTP.FtpDestinationConfiguration",
                    LicenseLevel = 0
                },
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "DropboxDestination.dll",
                    Name = Strings.DropboxDestinationName,
                    ShortDescription = Strings.DropboxDestinationShortDescription,
                    Description = Strings.DropboxDestinationDescription,
                    PictureFileName = "dropbox_dst_24",
                    IsInstalled = true,
                    ConfigurationKey = DropboxDestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.Dropbox.DropboxDestinationConfiguration",
                    LicenseLevel = 0
                },
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "BoxcomDestination.dll",
                    Name = Strings.BoxcomDestinationName,
                    ShortDescription = Strings.BoxcomDestinationShortDdescription,
                    PictureFileName = "box_24",
                    IsInstalled = true,
                    ConfigurationKey = BoxcomDestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.Boxcom.BoxcomDestinationConfiguration",
                    LicenseLevel = 0
                },
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "GoogleDriveDestination.dll",
                    Name = Strings.GoogleDriveDestinationName,
                    ShortDescription = Strings.GoogleDriveDestinationShortDesription,
                    Description = Strings.GoogleDriveDdestinationDescription,
                    PictureFileName = "googledrive_dst_24",
                    IsInstalled = true,
                    ConfigurationKey = GoogleDriveDestinationMetaKey,
                    ConfigurationClassName = "Com.Tortevik.Destination.GoogleDrive.GoogleDriveDestinationConfiguration",
                    LicenseLevel = 1
                },
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "AS3Destination.dll",
                    Name = Strings.AS3DestinationName,
                    ShortDescription = Strings.AS3DestinationShortDescription,
                    Description = Strings.AS3DestinationDescription,
                    PictureFileName = "as3_24",
                    IsInstalled = true,
                    ConfigurationKey = AmazonS3DestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.S3.S3DestinationConfiguration",
                    LicenseLevel = 2
                },
                new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "SkyDriveDestination.dll",
                    Name = Strings.SkyDriveDestinationName,
                    ShortDescription = Strings.SkyDriveDestinationShortDescription,
                    Description = Strings.SkyDriveDestinationDescription,
                    PictureFileName = "skydrive_24",
                    IsInstalled = true,
                    ConfigurationKey = SkyDriveDestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.SkyDrive.SkyDriveDestinationConfiguration",
                    LicenseLevel = 2
                }
            };

            // Environment.Version reports the common language runtime version, not the operating
            // system's; a runtime reporting 4.0 gives Major 4 and adds the entry, while 2.0 leaves
            // the list at seven.
            if (Environment.Version.Major >= 4)
            {
                result.Add(new DestinationMetaData
                {
                    DestinationPath = string.Empty,
                    AssemblyFileName = "AzureStorageDestination.dll",
                    Name = Strings.AzureStorageDestinationName,
                    ShortDescription = Strings.AzureStorageDestinationShortDescription,
                    Description = Strings.AzureStorageDestinationDescription,
                    PictureFileName = "azure_storage_24",
                    IsInstalled = true,
                    ConfigurationKey = AzureStorageDestinationMetaKey,
                    ConfigurationClassName = "Net.Tortevik.Destination.AzureStorage.AzureStorageConfiguration",
                    LicenseLevel = 3
                });
            }

            return result;
        }

        /// <summary>
        /// Matches on the runtime type's full name, so a subclass of a listed configuration finds
        /// nothing and null is returned; a null configuration throws NullReferenceException at
        /// GetType. Reading Items here triggers the catalog build if needed, and the first match
        /// wins.
        /// </summary>
        public static DestinationMetaData FindMetaData(IDestinationConfiguration configuration)
        {
            var className = configuration.GetType().FullName;
            return
                Items.FirstOrDefault(
                    destinationMetaData => destinationMetaData.ConfigurationClassName == className);
        }

        /// <summary>
        /// Returns the first entry whose key equals configurationKey exactly, or null when none
        /// does, including when configurationKey is null, since no entry has a null key.
        /// </summary>
        public static DestinationMetaData FindMetaData(string configurationKey)
        {
            return
                Items.FirstOrDefault(
                    destinationMetaData => destinationMetaData.ConfigurationKey == configurationKey);
        }

        /// <summary>
        /// OfType skips null elements and those not assignable to T; the query is deferred, so
        /// configurations is enumerated only when the result is, and each enumeration reruns the
        /// filter. A null sequence throws.
        /// </summary>
        public static IEnumerable<T> SelectConfigurations<T>(IEnumerable<IDestinationConfiguration> configurations)
            where T : class, IDestinationConfiguration
        {
            return from destinationConfiguration in configurations.OfType<T>()
                   select destinationConfiguration;
        }

        /// <summary>
        /// Settable delegate with no default: it is null until assigned, and invoking it while null
        /// throws NullReferenceException; each call yields whatever the assigned function returns.
        /// </summary>
        public static Func<IJobDescription> GetJobDescription { get; set; }

        #endregion
    }
}
