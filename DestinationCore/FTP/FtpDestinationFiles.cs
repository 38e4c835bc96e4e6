/*
 * Carries out the file jobs over FTP with FtpWebRequest. Each job first places its path under the
 * configured folder with GetRemotePath, then goes through Send, which activates the connection and
 * turns a WebException into a DestinationException. Existence checks, searches and folder creation
 * all read parent listings with List. One upload can therefore issue a listing, and perhaps a
 * make-folder request, for each folder level before the transfer itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// The file jobs on the FTP server, under the configured folder; what the server refuses ends
    /// in a DestinationException with the server's reply and status code.
    /// </summary>
    public sealed class FtpDestinationFiles : DestinationFilesBase
    {
        public FtpDestinationFiles(IBackupDestination destination)
            : base(destination)
        {
        }

        private string GetRemotePath(string path)
        {
            // With Path "backups" and "a\b.zip", CombinePaths gives "backups/a\b.zip", and the
            // Replace turns it into "backups/a/b.zip"; an empty Path leaves the given path as it
            // is.
            return CombinePaths(((FtpDestinationConfiguration)Destination.Configuration).Path, path).Replace('\\', '/');
        }

        /// <summary>
        /// Sends one request, opening the connection when it is not open yet, and hands the
        /// response to read.
        /// </summary>
        private T Send<T>(string path, string method, FileInfo upload, Func<FtpWebResponse, T> read)
        {
            var connection = (FtpDestinationConnection)Destination.Connection;
            // This has to come before CreateRequest, which copies the Credentials that are set
            // when the connection opens.
            connection.IsActive = true;
            var request = connection.CreateRequest(path, method);
            try
            {
                if (upload != null)
                {
                    // The file body is written in full before GetResponse, which then returns the
                    // server's reply to the finished transfer.
                    using (var stream = request.GetRequestStream())
                    using (var file = upload.OpenRead())
                    {
                        file.CopyTo(stream);
                    }
                }
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    return read(response);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as FtpWebResponse;
                // When there is no FTP reply, for instance because no connection could be made,
                // code 2000 is used with the exception's own message.
                if (response == null || response.StatusDescription == null)
                {
                    throw new DestinationException(2000, ex.Message, ex);
                }
                // Otherwise the FTP status, such as 550, becomes the code and the trimmed reply
                // text becomes the message; the three-argument constructor marks it retryable.
                throw new DestinationException((int)response.StatusCode, response.StatusDescription.Trim(), ex);
            }
        }

        /// <summary>
        /// The folder's entries from its Unix-style listing; a folder the server can't open (550)
        /// has none.
        /// </summary>
        private IEnumerable<IRemoteFileInfo> List(string folder)
        {
            string listing;
            try
            {
                // The trailing slash makes the request name a folder, and an empty folder becomes
                // "/".
                listing = Send(folder.TrimEnd('/') + "/", WebRequestMethods.Ftp.ListDirectoryDetails, null, x => new StreamReader(x.GetResponseStream()).ReadToEnd());
            }
            catch (DestinationException ex) when (ex.Code == (int)FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                // Status 550 means the folder is missing or can't be read, so Exists and
                // CreateFolders get no entries instead of an error.
                return new IRemoteFileInfo[0];
            }
            return listing.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line =>
            {
                // Splitting into at most nine parts keeps a name with spaces whole; "drwxr-xr-x 2
                // u g 4096 Jan 5 10:30 my dir" gives fields[8] = "my dir".
                var fields = line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
                DateTime updated;
                // Fields 5 to 7 form the date, with either a time or a year in the last one; if
                // neither format fits, updated stays DateTime.MinValue.
                DateTime.TryParseExact(string.Join(" ", fields, 5, 3), new[] { "MMM d HH:mm", "MMM d yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out updated);
                return (IRemoteFileInfo)new DefaultRemoteFileInfo
                {
                    Name = fields[8],
                    Path = folder,
                    Type = line[0] == 'd' ? FileType.Folder : FileType.File,
                    Attributes = new DefaultRemoteFileAttributes { UpdatedDateTime = updated }
                };
            });
        }

        private bool Exists(string path, FileType type)
        {
            var remotePath = GetRemotePath(path);
            var name = ExtractFileName(remotePath);
            // Names are compared exactly and with case, so "Backup" and "backup" are different
            // entries.
            return List(ExtractFilePath(remotePath)).Any(x => x.Type == type && x.Name == name);
        }

        /// <summary>
        /// Creates the folders of the remote path that are missing; an existing file is replaced.
        /// </summary>
        protected override void DoUploadFile(FileInfo localFile, string remotePath)
        {
            var path = GetRemotePath(remotePath);
            // For "backups/a/b.zip" this makes sure "backups" and then "backups/a" exist before
            // the upload.
            CreateFolders(ExtractFilePath(path));
            Send(path, WebRequestMethods.Ftp.UploadFile, localFile, x => x.StatusCode);
        }

        protected override void DoDeleteFile(string remotePath)
        {
            Send(GetRemotePath(remotePath), WebRequestMethods.Ftp.DeleteFile, null, x => x.StatusCode);
        }

        protected override IRemoteFileInfo[] DoSearch(string path, string searchPattern)
        {
            // A null or empty pattern keeps every entry; otherwise IsFitMask ignores case, so
            // "*.zip" also keeps "A.ZIP".
            return List(GetRemotePath(path)).Where(x => string.IsNullOrEmpty(searchPattern) || IsFitMask(x.Name, searchPattern)).ToArray();
        }

        protected override bool DoIsFileExists(string path)
        {
            return Exists(path, FileType.File);
        }

        protected override bool DoIsFolderExists(string path)
        {
            return Exists(path, FileType.Folder);
        }

        protected override void DoCreateFolder(string path)
        {
            CreateFolders(GetRemotePath(path));
        }

        /// <summary>
        /// Makes each folder of the path, from the top, that its parent's listing doesn't show.
        /// </summary>
        private void CreateFolders(string path)
        {
            var folder = string.Empty;
            // For "backups/a" this lists the root to look for "backups", then lists "backups" to
            // look for "a", creating each missing folder before moving down.
            foreach (var name in path.Split(PathSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!List(folder).Any(x => x.Type == FileType.Folder && x.Name == name))
                {
                    // At the top level CombinePaths("", "backups") returns just "backups".
                    Send(CombinePaths(folder, name), WebRequestMethods.Ftp.MakeDirectory, null, x => x.StatusCode);
                }
                folder = CombinePaths(folder, name);
            }
        }

        /// <summary>
        /// Compares the sizes only.
        /// </summary>
        protected override bool DoVerifyFile(FileInfo localFile, string remotePath, out string message)
        {
            // For a GetFileSize request, ContentLength holds the remote file's size in bytes.
            var size = Send(GetRemotePath(remotePath), WebRequestMethods.Ftp.GetFileSize, null, x => x.ContentLength);
            var ret = size == localFile.Length;
            message = ret ? string.Empty : string.Format("Size of the remote file ({0}) didn't equal to the local file ({1}).", size, localFile.Length);
            return ret;
        }

        protected override char[] DoGetPathSeparator()
        {
            // Either slash splits a path, and CombinePaths joins with the first one, "/".
            return new[] { '/', '\\' };
        }
    }
}
