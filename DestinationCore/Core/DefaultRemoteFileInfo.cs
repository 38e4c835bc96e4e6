/*
 * Plain data for one entry at a destination: its name, its path, whether it is a file or a folder,
 * and its created and updated times. Every property of the default implementation is settable.
 */
using System;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// A file or folder found at a destination.
    /// </summary>
    public interface IRemoteFileInfo
    {
        string Name { get; }

        string Path { get; }

        FileType Type { get; }

        DefaultRemoteFileAttributes Attributes { get; }
    }

    public enum FileType
    {
        File,
        Folder
    }

    public class DefaultRemoteFileInfo : IRemoteFileInfo
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public FileType Type { get; set; }

        /// <summary>
        /// May be null; nothing here creates it.
        /// </summary>
        public DefaultRemoteFileAttributes Attributes { get; set; }
    }

    public class DefaultRemoteFileAttributes
    {
        public DateTime CreatedDateTime { get; set; }

        public DateTime UpdatedDateTime { get; set; }
    }
}
