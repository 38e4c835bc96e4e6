/*
 * Maps the base class's file operations onto the Dropbox files API, and each call blocks until its
 * task completes. Every relative path is joined onto the configured folder by GetRemotePath. Each
 * operation takes its client through the Files property, which first switches the shared
 * connection to active. File and folder existence checks go through GetMetadata, which turns a
 * lookup error into null.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Files;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Dropbox.Ext;
using Net.Tortevik.Destination.Dropbox.Resources;

namespace Net.Tortevik.Destination.Dropbox
{
    /// <summary>
    /// The file jobs on Dropbox, under the configured folder, through the connection's client.
    /// </summary>
    public sealed class DropboxDestinationFiles : DestinationFilesBase
    {
        public DropboxDestinationFiles(IBackupDestination destination)
            : base(destination)
        {
        }

        /// <summary>
        /// The configured folder as a Dropbox path; "/" for the root.
        /// </summary>
        internal string GetFullPath()
        {
            // A null configured Path is treated as empty before it is converted.
            return (((DropboxDestinationConfiguration)Destination.Configuration).Path ?? string.Empty).ToDropBoxPath();
        }

        /// <summary>
        /// The remote path under the configured folder; the root is "" as the API takes it.
        /// </summary>
        private string GetRemotePath(string path)
        {
            var fullPath = GetFullPath().Combine(path.ToDropBoxPath());
            // Only the combined root "/" is replaced; any other combined path is passed on as it
            // is.
            return fullPath == "/" ? string.Empty : fullPath;
        }

        /// <summary>
        /// Opens the connection when it is not open yet.
        /// </summary>
        private FilesUserRoutes Files
        {
            get
            {
                var connection = (DropboxDestinationConnection)Destination.Connection;
                // This is set on every access, so each file operation activates the connection
                // before its client is read.
                connection.IsActive = true;
                return connection.DropboxClient.Files;
            }
        }

        private static T Wait<T>(Task<T> task)
        {
            // GetAwaiter().GetResult() blocks the caller and rethrows the task's exception
            // directly rather than wrapped in an AggregateException, which is what lets
            // GetMetadata catch the API exception type.
            return task.GetAwaiter().GetResult();
        }

        protected override void DoUploadFile(FileInfo localFile, string remotePath)
        {
            using (var stream = localFile.OpenRead())
            {
                // Overwrite mode replaces an existing file at the path instead of failing with a
                // conflict. The stream stays open for the whole upload because Wait blocks inside
                // the using block.
                Wait(Files.UploadAsync(GetRemotePath(remotePath), WriteMode.Overwrite.Instance, body: stream));
            }
        }

        protected override void DoDeleteFile(string remotePath)
        {
            Files.DeleteV2Async(GetRemotePath(remotePath)).GetAwaiter().GetResult();
        }

        protected override IRemoteFileInfo[] DoSearch(string path, string searchPattern)
        {
            var result = Wait(Files.ListFolderAsync(GetRemotePath(path)));
            return result.Entries
                .Where(x => string.IsNullOrEmpty(searchPattern) || IsFitMask(x.Name, searchPattern))
                .Select(x => (IRemoteFileInfo)new DefaultRemoteFileInfo
                {
                    Name = x.Name,
                    Path = x.PathDisplay.Substring(0, x.PathDisplay.Length - x.Name.Length).TrimEnd('/'),
                    Type = x.IsFolder ? FileType.Folder : FileType.File,
                    Attributes = new DefaultRemoteFileAttributes
                    {
                        CreatedDateTime = x.IsFile ? x.AsFile.ClientModified : default(System.DateTime),
                        UpdatedDateTime = x.IsFile ? x.AsFile.ServerModified : default(System.DateTime)
                    }
                })
                .ToArray();
        }

        /// <summary>
        /// The metadata at the path, or null when nothing is there.
        /// </summary>
        private Metadata GetMetadata(string path)
        {
            try
            {
                return Wait(Files.GetMetadataAsync(GetRemotePath(path)));
            }
            catch (ApiException<GetMetadataError>)
            {
                return null;
            }
        }

        protected override bool DoIsFileExists(string path)
        {
            var metadata = GetMetadata(path);
            return metadata != null && metadata.IsFile;
        }

        protected override bool DoIsFolderExists(string path)
        {
            var metadata = GetMetadata(path);
            return metadata != null && metadata.IsFolder;
        }

        protected override void DoCreateFolder(string path)
        {
            Files.CreateFolderV2Async(GetRemotePath(path)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Compares the sizes only.
        /// </summary>
        protected override bool DoVerifyFile(FileInfo localFile, string remotePath, out string message)
        {
            // A missing path throws from the metadata call. A folder has no AsFile, so its size
            // becomes -1, which can never equal a local length, and the check fails with the size
            // message.
            var file = Wait(Files.GetMetadataAsync(GetRemotePath(remotePath))).AsFile;
            var size = file != null ? (long)file.Size : -1;
            var ret = size == localFile.Length;
            message = ret ? string.Empty : string.Format(LocalStrings.FilesSizeNotEqualsMessage2, size, localFile.Length);
            return ret;
        }

        protected override char[] DoGetPathSeparator()
        {
            return DropBoxExtension.PathSeparators;
        }
    }
}
