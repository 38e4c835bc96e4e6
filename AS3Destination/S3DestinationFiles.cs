/*
 * Carries out backup-destination file operations against an S3 bucket: deleting, listing with a
 * mask, checking existence, uploading, and verifying an uploaded object by size. Each operation
 * first passes its path through UpdatePath so backslashes become slashes, then prefixes the
 * configured folder from GetPath. It sends the request through the client held by the
 * destination's S3 connection, to the bucket named in its configuration. Files of up to one part
 * plus 1 KB go as a single PUT, and larger ones go through a multipart upload driven by a
 * concurrent task queue, with per-part retries, retried completion and retried abort. Failures
 * reach callers wrapped in DestinationException with an operation-specific message code.
 */
namespace Net.Tortevik.Destination.S3
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;

    using Amazon;
    using Amazon.Runtime;
    using Amazon.S3;
    using Amazon.S3.Model;
    using Amazon.S3.Transfer;

    using Core;

    using global::Net.Tortevik.Destination.S3.Resources;

    using NLog;

    using Tasks;

    /// <summary>
    /// Holds only the cached, normalised folder prefix and the '/' separator. Configuration and
    /// connection are read from the owning destination on every call, so a change to them takes
    /// effect on the next operation.
    /// </summary>
    public class S3DestinationFiles : DestinationFilesBase
    {
        /// <summary>
        ///     Альтернативный разделитель директорий файловой системы Microsoft Windows
        /// </summary>
        private const char AlternativePathDelimiterChar = '\\';

        /// <summary>
        /// Configured folder value that _path was last derived from; GetPath compares against it to
        /// decide when to recompute.
        /// </summary>
        private string _originalPath;

        /// <summary>
        /// Normalised form of _originalPath, reused until the configured folder changes. Both
        /// fields start null, so a null configured folder keeps this null.
        /// </summary>
        private string _path;

        /// <summary>
        ///     Разделитель директорий файловой системы удалённой S3
        /// </summary>
        private readonly char[] _pathDelimiterChar = new[] { '/' };

        /// <summary>
        /// All settings and the client come from the destination passed to the base class.
        /// </summary>
        public S3DestinationFiles(IBackupDestination destination)
            : base(destination)
        {
        }

        /// <summary>
        ///     Удаление файла из директории на удалённой файловой S3
        /// </summary>
        /// <param name="remotePath">
        ///     путь к удаляемому файлу на удалённой S3
        /// </param>
        protected override void DoDeleteFile(string remotePath)
        {
            // Normalised before combining, so a Windows-style path such as dir\file.bak addresses
            // the same key that an upload of that path wrote.
            remotePath = this.UpdatePath(remotePath);
            var config = this.GetS3Configuration();
            string fullPath = this.CombinePaths(this.GetPath(), remotePath);
            var conn = this.GetS3Connection();

            try
            {
                // The low-level client inside the transfer utility sends the request; the transfer
                // helpers themselves are not used here.
                IAmazonS3 client = conn.S3Transfer.S3Client;
                var request = new DeleteObjectRequest { BucketName = config.Bucket, Key = fullPath };
                // A single DeleteObject call; no existence check is made first.
                client.DeleteObject(request);
            }
            catch (Exception ex)
            {
                // Every failure, S3 service errors included, is reported under DeleteFileError
                // with the original exception kept as the inner exception.
                throw new DestinationException(MessageCodes.DeleteFileError, LocalStrings.S3DestinationExceptionMessage, ex);
            }
        }

        /// <summary>
        ///     Выполняет поиск файлов и папок по заданному критерию
        /// </summary>
        /// <param name="path">
        ///     Путь указывающий на место поиска
        /// </param>
        /// <param name="searchPattern">
        ///     Маска поиска
        /// </param>
        protected override IRemoteFileInfo[] DoSearch(string path, string searchPattern)
        {
            // The search path is normalised as uploads normalise their keys, dots kept, so the
            // listing prefix matches the stored keys.
            path = this.UpdatePath(path);
            // A null configured folder is treated as no prefix, so the key trimming below and the
            // combined listing prefix both work with an empty string.
            string bucketPath = this.GetPath() ?? string.Empty;
            S3DestinationConfiguration config = this.GetS3Configuration();

            var conn = this.GetS3Connection();
            IAmazonS3 s3 = conn.S3Transfer.S3Client;
            // Listing prefix made of the configured folder plus the search path. No delimiter is
            // set, so keys at any depth under it are returned.
            string rootPath = this.CombinePaths(bucketPath, path);

            var fileInfos = new List<IRemoteFileInfo>();

            // Null on the first request so the listing starts at the beginning of the prefix;
            // later it is taken from each response.
            string nextMarker = null;
            do
            {
                try
                {
                    var request = new ListObjectsRequest { BucketName = config.Bucket, Prefix = rootPath, Marker = nextMarker };
                    ListObjectsResponse response = s3.ListObjects(request);
                    // A null response ends the listing and returns whatever was collected so far.
                    if (response == null)
                    {
                        break;
                    }

                    int bucketPathLength = bucketPath.Length;
                    foreach (S3Object s3Obj in response.S3Objects)
                    {
                        // With no mask every listed object is taken; otherwise the mask is tested
                        // against the key relative to the configured folder.
                        if (!string.IsNullOrEmpty(searchPattern))
                        {
                            // Removes exactly as many leading characters as the folder string has.
                            // With folder backups/, the key backups/db/a.zip is tested as
                            // db/a.zip, but the returned entry is still built from the full key.
                            // Keys not under the folder are tested whole.
                            string objKey = s3Obj.Key.StartsWith(bucketPath) ? s3Obj.Key.Remove(0, bucketPathLength) : s3Obj.Key;
                            if (IsFitMask(objKey, searchPattern))
                            {
                                IRemoteFileInfo objInfo = this.S3ObjectToRemoteFileInfo(s3Obj);
                                fileInfos.Add(objInfo);
                            }
                        }
                        else
                        {
                            IRemoteFileInfo objInfo = this.S3ObjectToRemoteFileInfo(s3Obj);
                            fileInfos.Add(objInfo);
                        }
                    }

                    // Listing repeats with this marker until a response carries no next marker.
                    nextMarker = response.NextMarker;
                }
                #region 403 Error

                catch (AmazonS3Exception ex)
                {
                    // S3 service errors of any status are caught here, logged to the destination
                    // log with the prefix, and wrapped with an extra false argument that the
                    // general handler below does not pass.
                    string msg = string.Format(LocalStrings.S3ListObjectsErrorMessage, rootPath);
                    this.Destination.Logger.LogError(msg);

                    throw new DestinationException(MessageCodes.SearchFilesError, LocalStrings.S3DestinationExceptionMessage, ex, false);
                }

                #endregion
                catch (Exception ex)
                {
                    string msg = string.Format(LocalStrings.S3ListObjectsErrorMessage, rootPath);
                    this.Destination.Logger.LogError(msg);

                    throw new DestinationException(MessageCodes.SearchFilesError, LocalStrings.S3DestinationExceptionMessage, ex);
                }
            }
            while (!string.IsNullOrEmpty(nextMarker));

            // Entries come in listing order across all pages, filtered only by the mask.
            return fileInfos.ToArray();
        }

        /// <summary>
        ///     Сформировать информацию об удалённом объекте S3 на основании объекта S3Object
        /// </summary>
        /// <param name="s3Obj">
        ///     объект S3Object с информацией об объекте удалённой S3
        /// </param>
        /// <returns>
        ///     Информация об объекте удалённой S3
        /// </returns>
        private IRemoteFileInfo S3ObjectToRemoteFileInfo(S3Object s3Obj)
        {
            // Splits the full key at its last separator. Example: backups/db/a.zip gives name
            // a.zip and path backups/db.
            int lastPathDelimiterCharIndex = s3Obj.Key.LastIndexOfAny(this.PathSeparator);
            string path;
            string name;
            // An index of 0 (a key like /a.zip) or -1 (no separator) keeps the whole key as the
            // name with an empty path, so a leading slash stays in the name.
            if (lastPathDelimiterCharIndex > 0)
            {
                name = s3Obj.Key.Substring(lastPathDelimiterCharIndex + 1);
                // The length arithmetic drops the name and the separator itself: 16 - 5 - 1 = 10
                // characters, which is backups/db.
                path = s3Obj.Key.Substring(0, s3Obj.Key.Length - name.Length - 1);
            }
            else
            {
                name = s3Obj.Key;
                path = string.Empty;
            }

            // The listing carries a single timestamp, so both creation and update times get the
            // last-modified value, and every entry is typed as a file.
            DateTime modDate = s3Obj.LastModified;
            var fileInfo = new DefaultRemoteFileInfo
                           {
                               Name = name,
                               Path = path,
                               Type = FileType.File,
                               Attributes =
                                   new DefaultRemoteFileAttributes
                                   {
                                       CreatedDateTime = modDate,
                                       UpdatedDateTime = modDate,
                                   }
                           };

            return fileInfo;
        }

        /// <summary>
        ///     Формирует полный путь до папки удалённого хранилища
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            var config = this.GetS3Configuration();

            // Recomputes only when the configured folder differs from the value seen last time, so
            // repeated calls skip re-normalising and a changed configuration is picked up on the
            // next call.
            if (config.Path != this._originalPath)
            {
                this._path = this.UpdatePath(config.Path);
                this._originalPath = config.Path;
            }

            return this._path;
        }

        /// <summary>
        ///     Проверяет существует ли папка в указанном полном пути удалённого хранилища
        /// </summary>
        /// <param name="path">
        ///     Полный путь до папки
        /// </param>
        /// <returns>
        ///     true - папка существует в указанном пути
        /// </returns>
        protected override bool DoIsFolderExists(string path)
        {
            // Every folder is reported as present. Together with the empty DoCreateFolder, this
            // means no folder objects are ever written and keys are addressed only by their full
            // path.
            return true;
        }

        /// <summary>
        ///     Проверяет существует ли файл в указанном полном пути удалённого хранилища
        /// </summary>
        /// <param name="path">
        ///     Полный путь до файла
        /// </param>
        /// <returns>
        ///     true - файл существует в указанном пути
        /// </returns>
        protected override bool DoIsFileExists(string path)
        {
            path = this.UpdatePath(path);
            var config = this.GetS3Configuration();
            string fullPath = this.CombinePaths(this.GetPath(), path);

            bool ret;
            TransferUtility conn = this.GetS3Connection().S3Transfer;
            try
            {
                // A metadata request fetches no object content; it only confirms the key.
                GetObjectMetadataRequest gomRequest = new GetObjectMetadataRequest { BucketName = config.Bucket, Key = fullPath };
                conn.S3Client.GetObjectMetadata(gomRequest);

                ret = true;
            }
            catch (AmazonS3Exception ex)
            {
                // Only a 404 from S3 means absent. Any other S3 status, such as 403, and any
                // non-S3 failure become a FileExistsError instead of false.
                if (ex.StatusCode == HttpStatusCode.NotFound)
                {
                    ret = false;
                }
                else
                {
                    throw new DestinationException(MessageCodes.FileExistsError, LocalStrings.S3DestinationExceptionMessage, ex);
                }
            }
            catch (Exception ex)
            {
                throw new DestinationException(MessageCodes.FileExistsError, LocalStrings.S3DestinationExceptionMessage, ex);
            }

            return ret;
        }

        /// <summary>
        ///     Создает папку по полному указанному пути удалённого хранилища
        /// </summary>
        /// <param name="path">
        ///     Полный путь до папки
        /// </param>
        protected override void DoCreateFolder(string path)
        {
        }

        /// <summary>
        ///     Загружает локальный файл в папку удалённого хранилища
        /// </summary>
        /// <param name="localFile">
        ///     загружаемый локальный файл
        /// </param>
        protected override void DoUploadFile(FileInfo localFile, string remotePath)
        {
            Log.Debug("DoUploadFile: Uploading file. File: \"{0}\"", localFile.FullName);

            // Uses the same normalisation and folder prefix as delete, search and verify, so those
            // operations find the key written here.
            remotePath = this.UpdatePath(remotePath);
            var config = this.GetS3Configuration();
            string fullRemotePath = this.CombinePaths(this.GetPath(), remotePath);

            // Part size in bytes, from a configured size in megabytes that is raised to at least 8
            // when set. The value is converted to long before multiplying. Example: ChunkSize 5
            // gives max(5, 8) = 8, so 8 * 1024 * 1024 = 8,388,608 bytes; ChunkSize 16 gives
            // 16,777,216.
            long partSize = (long)(config.ChunkSize.HasValue ? Math.Max(config.ChunkSize.Value, 8) : S3DestinationConfiguration.DefaultChunkSize) * 1024 * 1024;

            var conn = this.GetS3Connection();

            try
            {
                IAmazonS3 client = conn.S3Transfer.S3Client;

                // Files no larger than one part plus 1 KB go in a single PUT. With 8 MiB parts the
                // limit is 8,388,608 + 1,024 = 8,389,632 bytes. One byte more switches to
                // multipart, giving a full first part and a 1,025-byte second part.
                if (localFile.Length <= partSize + 1024)
                {
                    this.PutWholeFile(client, localFile, fullRemotePath, config);
                }
                else
                {
                    this.PutFileInPartials(client, localFile, fullRemotePath, partSize, config);
                }
            }
            #region 403 Error

            catch (AmazonS3Exception ex)
            {
                Log.Error("DoUploadFile: Failed to uploading file", ex);

                // Forbidden responses get the extra false flag on the wrapped exception; other S3
                // statuses are wrapped without it.
                if (ex.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new DestinationException(MessageCodes.UploadFileError, LocalStrings.S3DestinationExceptionMessage, ex, false);
                }

                throw new DestinationException(MessageCodes.UploadFileError, LocalStrings.S3DestinationExceptionMessage, ex);
            }

            #endregion
            catch (DestinationException ex)
            {
                // A DestinationException from a failed part already carries its code, message and
                // flag, so it is logged and rethrown unchanged rather than wrapped again.
                Log.Error("DoUploadFile: Failed to uploading file", ex);
                throw;
            }
            catch (Exception ex)
            {
                // Anything else, such as a local file error, is wrapped as UploadFileError.
                Log.Error("DoUploadFile: Failed to uploading file", ex);
                throw new DestinationException(MessageCodes.UploadFileError, LocalStrings.S3DestinationExceptionMessage, ex);
            }
        }

        /// <summary>
        /// Sends the file in one PutObject call. It raises a progress event at 0 before sending and
        /// the completion event only after the call returns without throwing; no progress is
        /// reported in between.
        /// </summary>
        private void PutWholeFile(IAmazonS3 client, FileInfo localFile, string fullRemotePath, S3DestinationConfiguration config)
        {
            // config.Timeout is taken as milliseconds and used for both the request timeout and
            // the read/write timeout. Server-side encryption is AES256 when the flag is set,
            // otherwise none.
            var request = new PutObjectRequest
                          {
                              BucketName = config.Bucket,
                              FilePath = localFile.FullName,
                              Key = fullRemotePath,
                              Timeout = TimeSpan.FromMilliseconds(config.Timeout),
                              ReadWriteTimeout = TimeSpan.FromMilliseconds(config.Timeout),
                              StorageClass = config.StorageClass,
                              ServerSideEncryptionMethod =
                                  config.ServerSideEncryption ? ServerSideEncryptionMethod.AES256 : ServerSideEncryptionMethod.None,
                          };

            // The file length is added to the request metadata, written with invariant culture so
            // it has no digit grouping; the multipart path adds the same entry.
            request.Metadata.Add("Content-Length", localFile.Length.ToString(CultureInfo.InvariantCulture));

            Log.Debug("PutWholeFile: Uploading whole file. Bucket: \"{0}\"; File: \"{1}\"; Key: \"{2}\"; Timeout: \"{3}\"; ReadWriteTimeout: \"{4}\"; StorageClass: \"{5}\"; ServerSideEncryptionMethod: \"{6}\"",
                      request.BucketName,
                      request.FilePath,
                      request.Key,
                      request.Timeout,
                      request.ReadWriteTimeout,
                      request.StorageClass,
                      request.ServerSideEncryptionMethod);

            this.RaiseUploadProgress(new S3UploadProgressEventArgs(localFile, fullRemotePath, 0));

            client.PutObject(request);

            this.RaiseUploadComplete(new S3UploadCompleteEventArgs(localFile, fullRemotePath));
        }

        /// <summary>
        /// Initiates a multipart upload and lets a task queue send the parts concurrently. It
        /// blocks until the queue reports completion, then completes the upload from the collected
        /// part tags. Any failure after initiation leads to abort attempts before the exception
        /// propagates.
        /// </summary>
        private void PutFileInPartials(IAmazonS3 client, FileInfo localFile, string fullRemotePath, long partSize, S3DestinationConfiguration config)
        {
            // Log looks up a logger on each access, so it is read once here and the local is
            // shared by the callbacks and the retry loops.
            Logger log = Log;

            var initRequest = new InitiateMultipartUploadRequest
                              {
                                  BucketName = config.Bucket,
                                  Key = fullRemotePath,
                                  StorageClass = config.StorageClass,
                                  ServerSideEncryptionMethod =
                                      config.ServerSideEncryption ? ServerSideEncryptionMethod.AES256 : ServerSideEncryptionMethod.None,
                              };

            initRequest.Metadata.Add("Content-Length", localFile.Length.ToString(CultureInfo.InvariantCulture));

            log.Debug("PutFileInPartials: Uploading file in partials. Bucket: \"{0}\"; Key: \"{1}\"; StorageClass: \"{2}\"; ServerSideEncryptionMethod: \"{3}\"",
                      initRequest.BucketName,
                      initRequest.Key,
                      initRequest.StorageClass,
                      initRequest.ServerSideEncryptionMethod);

            // Initiation sits outside the try below. If it fails there is no upload id, no abort
            // is attempted, and the exception goes straight to DoUploadFile.
            InitiateMultipartUploadResponse initResponse = client.InitiateMultipartUpload(initRequest);

            log.Trace("PutFileInPartials: UploadId: \"{0}\"", initResponse.UploadId);

            try
            {
                // Очередь выполнения запросов
                Exception uploadError = null;
                // uploadFinished and uploadError are captured by the queue callbacks and polled by
                // this thread after RunAsync.
                bool uploadFinished = false;
                // Serialises the retry logging of concurrently running parts, so the trace,
                // warning and info lines for one part stay together.
                var syncObj = new object();
                // Shared state for all callbacks: client, logger, local file, and the list of part
                // tags guarded by SyncParts.
                var uploader = new TaskQueue<UploadPartRequest, MultipartUploadInfo, PartETag>(
                    new MultipartUploadInfo
                    {
                        Destination = this.Destination as S3Destination,
                        LocalFile = localFile,
                        SyncParts = new object(),
                        UploadResponses = new List<PartETag>(),
                        Client = client,
                        Log = log
                    })
                               {
                                   // Number of parts sent at once, from configuration or the
                                   // default when unset.
                                   MaxConcurrentTasks = config.MaxConcurrentUploads ?? S3DestinationConfiguration.DefaultMaxConcurrentUploads,
                                   OnCreateTask =
                                       (queue, i) =>
                                       {
                                           var conf = queue.Source.Destination.Configuration as S3DestinationConfiguration;

                                           // Запрос на выгрузку очередной части файла
                                           UploadPartRequest req;

                                           // Task index i is treated as a part number starting at
                                           // 1, so part 1 starts at offset 0. Example with a
                                           // 20,971,520-byte file and 8,388,608-byte parts: part 3
                                           // starts at 16,777,216 with 4,194,304 bytes and is
                                           // marked last, and index 4 would start at 25,165,824,
                                           // past the end.
                                           long filePos = (i - 1) * partSize;
                                           long curPartSize = Math.Min(partSize, localFile.Length - filePos);

                                           // A zero or negative remaining size means the index
                                           // lies at or past the end of the file, and null is
                                           // returned instead of a request.
                                           if (curPartSize > 0)
                                           {
                                               // Each part reads its own byte range straight from
                                               // the local file, so no buffer is shared between
                                               // concurrent parts. PartNumber is the task index,
                                               // which S3 uses to order parts on completion.
                                               req = new UploadPartRequest
                                                     {
                                                         BucketName = conf.Bucket,
                                                         Key = fullRemotePath,
                                                         UploadId = initResponse.UploadId,
                                                         PartNumber = i,
                                                         FilePath = queue.Source.LocalFile.FullName,
                                                         FilePosition = filePos,
                                                         PartSize = curPartSize,
                                                         Timeout = TimeSpan.FromMilliseconds(conf.Timeout),
                                                         ReadWriteTimeout = TimeSpan.FromMilliseconds(conf.Timeout),
                                                         IsLastPart = filePos + curPartSize >= localFile.Length,
                                                     };

                                               // Log lines show only the first four characters of
                                               // the upload id and its last four in reverse order,
                                               // and only the file name rather than the full path.
                                               queue.Source.Log.Trace("PutFileInPartials: uploader.OnCreateTask. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; PartNumber: \"{3}\"; FilePath: \"{4}\"; FilePosition: \"{5}\"; PartSize: \"{6}\"; Timeout: \"{7}\"; ReadWriteTimeout: \"{8}\"; IsLastPart: \"{9}\"",
                                                                      req.BucketName,
                                                                      req.Key,
                                                                      string.Format("{0}...{1}", new string(req.UploadId.Take(4).ToArray()), new string(req.UploadId.Reverse().Take(4).ToArray())),
                                                                      req.PartNumber,
                                                                      string.Format(@"...\{0}", queue.Source.LocalFile.Name),
                                                                      req.FilePosition,
                                                                      req.PartSize,
                                                                      req.Timeout,
                                                                      req.ReadWriteTimeout,
                                                                      req.IsLastPart);
                                           }
                                           else
                                           {
                                               req = null;
                                           }

                                           return req;
                                       },
                                   OnExecuteTask =
                                       (queue, i, request) =>
                                       {
                                           UploadPartResponse resp = null;
                                           queue.Source.Log.Trace("PutFileInPartials: uploader.OnExecuteTask run. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; PartNumber: \"{3}\"",
                                                                  request.BucketName,
                                                                  request.Key,
                                                                  string.Format("{0}...{1}", new string(request.UploadId.Take(4).ToArray()), new string(request.UploadId.Reverse().Take(4).ToArray())),
                                                                  request.PartNumber);

                                           // Up to four attempts per part. The first three
                                           // failures log a warning and retry after 250 ms, and
                                           // the fourth throws a DestinationException carrying the
                                           // false flag.
                                           for (int cnt = 0; cnt < 4; cnt++)
                                           {
                                               try
                                               {
                                                   resp = queue.Source.Client.UploadPart(request);
                                               }
                                               catch (Exception ex)
                                               {
                                                   // The message names the part number, offset and
                                                   // size, and is used both for the retry warning and
                                                   // for the final exception.
                                                   string errMsg = string.Format(LocalStrings.FilePartUploadErrorMessage3, request.PartNumber, request.FilePosition, request.PartSize);
                                                   if (cnt < 3)
                                                   {
                                                       lock (syncObj)
                                                       {
                                                           queue.Source.Log.Trace(string.Format("PutFileInPartials: uploader.OnExecuteTask error and try again... Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; PartNumber: \"{3}\"",
                                                                                                request.BucketName,
                                                                                                request.Key,
                                                                                                string.Format("{0}...{1}", new string(request.UploadId.Take(4).ToArray()), new string(request.UploadId.Reverse().Take(4).ToArray())),
                                                                                                request.PartNumber),
                                                                                ex);

                                                           this.Destination.Logger.LogWarning(new InvalidOperationException(errMsg, ex));
                                                           this.Destination.Logger.LogInfo(string.Format(LocalStrings.FilePartUploadNextTryMessage1, request.PartNumber));
                                                       }

                                                       // The pause happens outside the lock, so other parts
                                                       // can log while this one waits.
                                                       Thread.Sleep(250);
                                                   }
                                                   else
                                                   {
                                                       queue.Source.Log.Trace(string.Format("PutFileInPartials: uploader.OnExecuteTask error. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; PartNumber: \"{3}\"",
                                                                                            request.BucketName,
                                                                                            request.Key,
                                                                                            string.Format("{0}...{1}", new string(request.UploadId.Take(4).ToArray()), new string(request.UploadId.Reverse().Take(4).ToArray())),
                                                                                            request.PartNumber),
                                                                            ex);

                                                       throw new DestinationException(MessageCodes.UploadFileError, errMsg, ex, false);
                                                   }

                                                   continue;
                                               }

                                               // Reached only when UploadPart returned; continue
                                               // above is taken after each retried failure.
                                               break;
                                           }

                                           // A call that returned null without throwing is also a
                                           // failure, reported with the part number.
                                           if (resp == null)
                                           {
                                               throw new DestinationException(MessageCodes.UploadFileError, string.Format(LocalStrings.FilePartUploadNullResponseErrorMessage1, request.PartNumber), false);
                                           }

                                           // The tag is built from the response's part number and
                                           // ETag, which completion needs for every part.
                                           return new PartETag(resp.PartNumber, resp.ETag);
                                       },
                                   OnEndTask =
                                       (queue, i, request, partETag) =>
                                       {
                                           // Parts finish on several threads and List is not
                                           // thread-safe, so additions go under SyncParts; tags
                                           // are appended in finishing order.
                                           lock (queue.Source.SyncParts)
                                           {
                                               queue.Source.UploadResponses.Add(partETag);
                                               queue.Source.Log.Trace("PutFileInPartials: uploader.OnEndTask adding tag. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; PartNumber: \"{3}\"; CurrentETagsCount: \"{4}\"",
                                                                      request.BucketName,
                                                                      request.Key,
                                                                      string.Format("{0}...{1}", new string(request.UploadId.Take(4).ToArray()), new string(request.UploadId.Reverse().Take(4).ToArray())),
                                                                      partETag.PartNumber,
                                                                      queue.Source.UploadResponses.Count);
                                           }
                                       },
                                   OnTaskError =
                                       (queue, i, request, error) =>
                                       {
                                           queue.Source.Log.Trace(string.Format("PutFileInPartials: uploader.OnTaskError cancelling the uploading. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; PartNumber: \"{3}\"",
                                                                                request.BucketName,
                                                                                request.Key,
                                                                                string.Format("{0}...{1}", new string(request.UploadId.Take(4).ToArray()), new string(request.UploadId.Reverse().Take(4).ToArray())),
                                                                                request.PartNumber),
                                                                  error);

                                           // Asks the queue to stop and keeps the error for the
                                           // waiting thread. If several parts fail, the last one
                                           // recorded is the one rethrown.
                                           queue.CancelAsync();

                                           uploadError = error;
                                       },
                                   OnJobCompleted =
                                       queue =>
                                       {
                                           log.Trace("PutFileInPartials: uploader.OnJobCompleted");
                                           // This is the only place that ends the wait loop below,
                                           // so the calling thread blocks until the queue invokes
                                           // this callback.
                                           uploadFinished = true;
                                       }
                               };

                // запуск выполнения
                log.Trace("PutFileInPartials: Starting to upload. Maximum concurrent uploads: \"{0}\"", uploader.MaxConcurrentTasks);
                // The loop below blocks this thread, polling every 250 ms, until OnJobCompleted
                // has run.
                uploader.RunAsync();

                // блокируем текущий поток до завершения выгрузки
                while (!uploadFinished)
                {
                    Thread.Sleep(250);
                }

                // если произошла ошибка то выбрасываем исключение
                if (uploadError != null)
                {
                    // A recorded part failure is rethrown into the catch below, which aborts the
                    // multipart upload.
                    throw uploadError;
                }

                //  If error occurred, try to finalize up to 6 times
                for (int cnt = 0; cnt < 6; cnt++)
                {
                    try
                    {
                        // Completion sends all collected part tags with the same bucket, key and
                        // upload id used at initiation.
                        var compRequest = new CompleteMultipartUploadRequest
                                          {
                                              BucketName = config.Bucket,
                                              Key = fullRemotePath,
                                              UploadId = initResponse.UploadId,
                                              PartETags = uploader.Source.UploadResponses
                                          };

                        log.Trace("PutFileInPartials: CompleteMultipartUploadRequest. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"; ETagsCount: \"{3}\"", compRequest.BucketName, compRequest.Key, compRequest.UploadId, compRequest.PartETags.Count);

                        client.CompleteMultipartUpload(compRequest);
                        break;
                    }
                    catch (Exception ex)
                    {
                        log.Trace("PutFileInPartials: CompleteMultipartUploadRequest error", ex);

                        // The sixth failure (cnt 5) is rethrown, which sends control to the abort
                        // handler below.
                        if (cnt >= 5)
                        {
                            throw;
                        }

                        log.Trace("PutFileInPartials: CompleteMultipartUploadRequest. Trying again...");

                        // Each failed completion is also reported to the destination log as a
                        // warning before the 250 ms pause.
                        this.Destination.Logger.LogWarning(new Exception("Failed to finalize file uploading", ex));
                        this.Destination.Logger.LogWarning("Trying again...");
                        Thread.Sleep(250);
                    }
                }

                // The completion event fires only after the multipart upload has been completed.
                this.RaiseUploadComplete(new S3UploadCompleteEventArgs(localFile, fullRemotePath));
            }
            catch (Exception ex)
            {
                // Reached for any failure after initiation: a part error rethrown from
                // uploadError, or six failed completions.
                log.Trace("PutFileInPartials: Error", ex);

                //  Error occurred, try to abort up to 6 times
                for (int cnt = 0; cnt < 6; cnt++)
                {
                    try
                    {
                        var abortMPURequest = new AbortMultipartUploadRequest
                                              {
                                                  BucketName = config.Bucket,
                                                  Key = fullRemotePath,
                                                  UploadId = initResponse.UploadId
                                              };

                        log.Trace("PutFileInPartials: AbortMultipartUploadRequest. Bucket: \"{0}\"; Key: \"{1}\"; UploadId: \"{2}\"", abortMPURequest.BucketName, abortMPURequest.Key, abortMPURequest.UploadId);
                        client.AbortMultipartUpload(abortMPURequest);
                        break;
                    }
                    catch (Exception ex1)
                    {
                        log.Trace("PutFileInPartials: AbortMultipartUploadRequest error", ex1);

                        // When all six abort attempts fail, the abort's own exception propagates
                        // instead of the original upload error.
                        if (cnt >= 5)
                        {
                            throw;
                        }

                        log.Trace("PutFileInPartials: AbortMultipartUploadRequest. Trying again...");
                        this.Destination.Logger.LogWarning(new Exception("Failed to abort file uploading", ex1));
                        this.Destination.Logger.LogWarning("Trying again...");
                        Thread.Sleep(250);
                    }
                }

                // After a successful abort the original exception is rethrown for DoUploadFile to
                // log and wrap.
                throw;
            }
        }

        /// <summary>
        ///     Обновляет путь приеименением альтернативного разделителя из файловой системы
        ///     Microsoft Windows на разделитель системе удаленной S3.
        /// </summary>
        /// <param name="path">
        ///     исходный путь
        /// </param>
        protected override string UpdatePath(string path)
        {
            // Null and empty paths are returned unchanged.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Example: dir\sub\file.bak becomes dir/sub/file.bak.
            string updPath = path.Replace(AlternativePathDelimiterChar, this._pathDelimiterChar[0]);

            // A path with a directory part is split and rejoined with CombinePaths, so the result
            // takes the form CombinePaths gives a directory plus a name. A bare file name gets
            // only the slash replacement.
            string updDirectoryPath = this.ExtractFilePath(updPath);

            if (!string.IsNullOrEmpty(updDirectoryPath))
            {
                string updFileName = this.ExtractFileName(updPath);
                updPath = this.CombinePaths(updDirectoryPath, updFileName);
            }

            return updPath;
        }

        /// <summary>
        ///     Событие прогресса выгрузки файла
        /// </summary>
        public event EventHandler<S3UploadProgressEventArgs> UploadProgress;

        /// <summary>
        ///     Вызывает событие прогресса выгрузки файла
        /// </summary>
        /// <param name="e">
        ///     данные о прогрессе выгрузки файла
        /// </param>
        protected void RaiseUploadProgress(S3UploadProgressEventArgs e)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from leaving a null
            // between the check and the call.
            EventHandler<S3UploadProgressEventArgs> handler = this.UploadProgress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        ///     Событие завершения выгрузки файла
        /// </summary>
        public event EventHandler<S3UploadCompleteEventArgs> UploadComplete;

        /// <summary>
        ///     Вызывает событие завершения выгрузки файла
        /// </summary>
        /// <param name="e">
        ///     данные о завершении выгрузки файла
        /// </param>
        protected void RaiseUploadComplete(S3UploadCompleteEventArgs e)
        {
            // Same copy-then-invoke pattern as RaiseUploadProgress; handlers run on the thread
            // that performed the upload.
            EventHandler<S3UploadCompleteEventArgs> handler = this.UploadComplete;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        ///     Проверить объект в хранилище.
        /// </summary>
        /// <param name="localFile">
        ///     локальный файл
        /// </param>
        /// <param name="remotePath">
        ///     путь удаленного объекта в хранилище
        /// </param>
        /// <param name="message">
        ///     сообщение о проверке
        /// </param>
        /// <returns>
        ///     результат проверки
        /// </returns>
        protected override bool DoVerifyFile(FileInfo localFile, string remotePath, out string message)
        {
            remotePath = this.UpdatePath(remotePath);
            bool ret;
            var conf = this.GetS3Configuration();
            var conn = this.GetS3Connection();
            string fullPath = this.CombinePaths(this.GetPath(), remotePath);

            try
            {
                IAmazonS3 client = conn.S3Transfer.S3Client;
                var request = new GetObjectMetadataRequest { BucketName = conf.Bucket, Key = fullPath };
                // Only metadata is fetched; the check compares the stored length with the local
                // file size, not the content.
                GetObjectMetadataResponse response = client.GetObjectMetadata(request);

                if (response != null)
                {
                    // Example: 1,024 bytes remote against 1,000 local gives false and a message
                    // with 1024 then 1000; on a match the message is empty.
                    ret = response.ContentLength == localFile.Length;
                    message = ret ? string.Empty : string.Format(LocalStrings.FilesSizeNotEqualsMessage, response.ContentLength, localFile.Length);
                }
                else
                {
                    ret = false;
                    // A null response counts as a failed check, with a message naming the full
                    // key, not as an exception.
                    message = string.Format(LocalStrings.S3FileMetaDataIsEmptyMessage, fullPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure, a missing key included, is raised as VerifyFilesError instead of
                // returning false.
                throw new DestinationException(MessageCodes.VerifyFilesError, LocalStrings.S3DestinationExceptionMessage, ex);
            }

            return ret;
        }

        /// <summary>
        ///     Возвращает разделитель директорий файлов в полном пути
        /// </summary>
        /// <returns>разделитель директорий</returns>
        protected override char[] DoGetPathSeparator()
        {
            // Returns the field's own array, the same instance on every call, holding only '/'.
            return this._pathDelimiterChar;
        }

        private S3DestinationConfiguration GetS3Configuration()
        {
            // The as cast yields null when the destination's configuration is of another type; the
            // same holds for the connection below.
            return this.Destination.Configuration as S3DestinationConfiguration;
        }

        private S3DestinationConnection GetS3Connection()
        {
            return this.Destination.Connection as S3DestinationConnection;
        }

        private static Logger Log
        {
            get
            {
                // Looks up NLog's logger for the current class on every access; PutFileInPartials
                // keeps one in a local.
                return LogManager.GetCurrentClassLogger();
            }
        }
    }
}
