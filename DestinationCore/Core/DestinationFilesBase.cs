using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// The file jobs of a destination; paths are relative to the destination's configured folder.
    /// </summary>
    public interface IDestinationFiles
    {
        char[] PathSeparator { get; }

        void UploadFile(FileInfo localFile);

        void UploadFile(FileInfo localFile, string remotePath);

        void DeleteFile(string remotePath);

        IRemoteFileInfo[] Search(string path, string searchPattern);

        bool IsFileExists(string path);

        bool IsFolderExists(string path);

        void CreateFolder(string path);

        bool VerifyFile(FileInfo localFile, string remotePath, out string message);
    }

    public abstract class DestinationFilesBase : IDestinationFiles
    {
        protected DestinationFilesBase(IBackupDestination destination)
        {
            Destination = destination;
        }

        protected IBackupDestination Destination { get; private set; }

        public char[] PathSeparator
        {
            get { return DoGetPathSeparator(); }
        }

        /// <summary>
        /// Uploads under the local file's own name.
        /// </summary>
        public void UploadFile(FileInfo localFile)
        {
            DoUploadFile(localFile, localFile.Name);
        }

        public void UploadFile(FileInfo localFile, string remotePath)
        {
            DoUploadFile(localFile, remotePath);
        }

        public void DeleteFile(string remotePath)
        {
            DoDeleteFile(remotePath);
        }

        public IRemoteFileInfo[] Search(string path, string searchPattern)
        {
            return DoSearch(path, searchPattern);
        }

        public bool IsFileExists(string path)
        {
            return DoIsFileExists(path);
        }

        public bool IsFolderExists(string path)
        {
            return DoIsFolderExists(path);
        }

        public void CreateFolder(string path)
        {
            DoCreateFolder(path);
        }

        public bool VerifyFile(FileInfo localFile, string remotePath, out string message)
        {
            return DoVerifyFile(localFile, remotePath, out message);
        }

        protected abstract void DoUploadFile(FileInfo localFile, string remotePath);

        protected abstract void DoDeleteFile(string remotePath);

        protected abstract IRemoteFileInfo[] DoSearch(string path, string searchPattern);

        protected abstract bool DoIsFileExists(string path);

        protected abstract bool DoIsFolderExists(string path);

        protected abstract void DoCreateFolder(string path);

        protected abstract bool DoVerifyFile(FileInfo localFile, string remotePath, out string message);

        protected abstract char[] DoGetPathSeparator();

        protected virtual string UpdatePath(string path)
        {
            return path;
        }

        /// <summary>
        /// Joins two paths with one separator; an empty side gives the other unchanged.
        /// </summary>
        protected string CombinePaths(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }
            if (string.IsNullOrEmpty(path2))
            {
                return path1;
            }
            return path1.TrimEnd(PathSeparator) + PathSeparator[0] + path2.TrimStart(PathSeparator);
        }

        /// <summary>
        /// The part before the last separator; empty when there is none.
        /// </summary>
        protected string ExtractFilePath(string path)
        {
            var index = path.LastIndexOfAny(PathSeparator);
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        /// <summary>
        /// The part after the last separator.
        /// </summary>
        protected string ExtractFileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(PathSeparator) + 1);
        }

        /// <summary>
        /// Whether the whole name fits the mask, where * stands for any run of characters and ?
        /// for one; case is ignored.
        /// </summary>
        protected static bool IsFitMask(string name, string mask)
        {
            var pattern = "^" + string.Concat(mask.Select(c => c == '*' ? ".*" : c == '?' ? "." : Regex.Escape(c.ToString()))) + "$";
            return Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
