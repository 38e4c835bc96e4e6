/*
 * Event data holding a local file and its S3 key, both set once by the constructor and read-only
 * afterwards.
 */
using System;
using System.IO;

namespace Net.Tortevik.Destination.S3
{
    public class S3UploadCompleteEventArgs : EventArgs
    {
        public S3UploadCompleteEventArgs(FileInfo file, string key)
        {
            File = file;
            Key = key;
        }

        public string Key { get; private set; }

        public FileInfo File { get; private set; }
    }
}
