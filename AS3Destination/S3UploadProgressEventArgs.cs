/*
 * Event data pairing a local file and S3 key with a position value; all three are fixed by the
 * constructor and have only private setters.
 */
using System;
using System.IO;

namespace Net.Tortevik.Destination.S3
{
    public class S3UploadProgressEventArgs : EventArgs
    {
        public S3UploadProgressEventArgs(FileInfo file, string key, long position)
        {
            File = file;
            Key = key;
            Position = position;
        }

        public FileInfo File { get; private set; }

        public string Key { get; private set; }

        public long Position { get; private set; }
    }
}
