/*
 * Carries an S3 client, logger, destination, local file, a SyncParts object and a part ETag list
 * as one struct; copies of it share the same list and objects.
 */
using System.Collections.Generic;
using System.IO;
using Amazon.S3;
using Amazon.S3.Model;
using NLog;

namespace Net.Tortevik.Destination.S3
{
    struct MultipartUploadInfo
    {
        public S3Destination Destination;
        public FileInfo LocalFile;
        public object SyncParts;
        public List<PartETag> UploadResponses;
        public IAmazonS3 Client;
        public Logger Log;
    }
}
