/*
 * Implements the file operations of a folder destination by mapping each remote path onto the
 * configured folder and calling System.IO directly. Uploads, deletes, searches, existence checks
 * and folder creation therefore all act inside that folder, and verification compares file sizes
 * only.
 */
using System.IO;
using System.Linq;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// The file jobs in the configured folder; remote paths are relative to it.
    /// </summary>
    public sealed class FolderDestinationFiles : DestinationFilesBase
    {
        public FolderDestinationFiles(IBackupDestination destination)
            : base(destination)
        {
        }

        private string GetLocalPath(string path)
        {
            var root = ((FolderDestinationConfiguration)Destination.Configuration).Path;
            // Example: root C:\Backup and path "/a//b\c.zip" split into a, b and c.zip, with empty
            // parts dropped, and combine into C:\Backup\a\b\c.zip.
            return Path.Combine(new[] { root }.Concat(path.Split(PathSeparator, System.StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        /// <summary>
        /// Creates the folders of the remote path that are missing; an existing file is replaced.
        /// </summary>
        protected override void DoUploadFile(FileInfo localFile, string remotePath)
        {
            var target = GetLocalPath(remotePath);
            // GetDirectoryName gives the target's parent folder, and CreateDirectory does nothing
            // for folders that already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            localFile.CopyTo(target, true);
        }

        protected override void DoDeleteFile(string remotePath)
        {
            File.Delete(GetLocalPath(remotePath));
        }

        protected override IRemoteFileInfo[] DoSearch(string path, string searchPattern)
        {
            var folder = new DirectoryInfo(GetLocalPath(path));
            // Lists files and subfolders one level deep, keeps those matching the mask (all of
            // them when the pattern is empty) and sorts them by name. Every entry's Path is the
            // searched folder's full path. A missing folder makes GetFileSystemInfos throw
            // DirectoryNotFoundException.
            return folder.GetFileSystemInfos()
                .Where(x => string.IsNullOrEmpty(searchPattern) || IsFitMask(x.Name, searchPattern))
                .OrderBy(x => x.Name)
                .Select(x => (IRemoteFileInfo)new DefaultRemoteFileInfo
                {
                    Name = x.Name,
                    Path = folder.FullName,
                    Type = x is DirectoryInfo ? FileType.Folder : FileType.File,
                    Attributes = new DefaultRemoteFileAttributes { CreatedDateTime = x.CreationTime, UpdatedDateTime = x.LastWriteTime }
                })
                .ToArray();
        }

        protected override bool DoIsFileExists(string path)
        {
            return File.Exists(GetLocalPath(path));
        }

        protected override bool DoIsFolderExists(string path)
        {
            return Directory.Exists(GetLocalPath(path));
        }

        protected override void DoCreateFolder(string path)
        {
            Directory.CreateDirectory(GetLocalPath(path));
        }

        /// <summary>
        /// Compares the sizes only; a missing remote file counts as size -1.
        /// </summary>
        protected override bool DoVerifyFile(FileInfo localFile, string remotePath, out string message)
        {
            var remote = new FileInfo(GetLocalPath(remotePath));
            // Example: a missing remote file gives -1, which never equals a local length of 0 or
            // more, so verification fails with a message.
            var size = remote.Exists ? remote.Length : -1;
            var ret = size == localFile.Length;
            message = ret ? string.Empty : string.Format("Size of the remote file ({0}) didn't equal to the local file ({1}).", size, localFile.Length);
            return ret;
        }

        protected override char[] DoGetPathSeparator()
        {
            return new[] { '/', '\\' };
        }
    }
}
