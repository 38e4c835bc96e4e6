/*
 * Creates and caches the AWS SDK transfer utility through which this destination talks to its
 * bucket. On first access it asks a US East client where the bucket lives, creating the bucket in
 * the US region if the service reports it missing. It then builds a second client aimed at that
 * region's endpoint over http or https, according to UseSsl. Closing disposes both the client and
 * the utility, and a Configuration change on the destination closes them so the next access
 * rebuilds from the new settings.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Net.Tortevik.Destination.Core;
using S3Resources = Net.Tortevik.Destination.S3.Resources.LocalStrings;
using System.ComponentModel;
using System.Linq;
using System.Net;

namespace Net.Tortevik.Destination.S3
{
    /// <summary>
    /// The destination connection
    /// </summary>
    public class S3DestinationConnection : DestinationConnectionBase
    {
        /// <summary>
        /// volatile so that the unlocked null check in S3Transfer reads the latest value published
        /// by another thread.
        /// </summary>
        private volatile TransferUtility _transferUtility;
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="S3DestinationConnection"/> class.
        /// </summary>
        public S3DestinationConnection(IBackupDestination destination)
            : base(destination)
        {
            // Without a destination there is no subscription, so the cached utility is then not
            // dropped on configuration changes.
            if (destination != null) {destination.PropertyChanged += OnDestinationPropertyChanged;}
        }

        /// <summary>
        /// Opens a connection
        /// </summary>
        protected override void OpenConnection()
        {
            // Reading the property is enough, because it builds and caches the utility if none
            // exists yet.
            var transferUtility = S3Transfer;
        }

        /// <summary>
        /// Closes a connection
        /// </summary>
        protected override void CloseConnection()
        {
            // destroy a session; the transfer utility does not dispose the client it was given
            if (_transferUtility != null)
            {
                _transferUtility.S3Client.Dispose();
                _transferUtility.Dispose();
                _transferUtility = null;
            }
        }
 
        /// <summary>
        /// Gets a transfer
        /// </summary>
        internal TransferUtility S3Transfer
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once a utility exists, and
                // the inner test stops two threads that both saw null from building two clients.
                if (_transferUtility == null)
                {
                    lock (_syncRoot)
                    {
                        if (_transferUtility == null)
                        {
                            var destinationConfiguration = (S3DestinationConfiguration)Destination.Configuration;
                            var s3Client = new AmazonS3Client(destinationConfiguration.AccessKey, destinationConfiguration.SecretKey, RegionEndpoint.USEast1);
                            var location = new GetBucketLocationRequest { BucketName = destinationConfiguration.Bucket };
                            S3Endpoint endPointLocation;
                            try
                            {
                                var locationResponse = s3Client.GetBucketLocation(location);
                                // An empty location constraint from the service is treated as the
                                // US location.
                                var locationConstraint = string.IsNullOrEmpty(locationResponse.Location.Value) ? S3Endpoint.EndpointLocationUs : locationResponse.Location.Value;
                                // Picks the endpoint entry whose LocationConstraint matches; a
                                // constraint missing from S3Endpoint.Items leaves null.
                                endPointLocation = S3Endpoint.Items.FirstOrDefault(x => x.LocationConstraint == locationConstraint);
                                if (endPointLocation == null)
                                {
                                    var message = string.Format(S3Resources.S3BucketLocationNotFound2, destinationConfiguration.Bucket, locationResponse.Location);
                                    // This exception is not an AmazonS3Exception, so the catch
                                    // below lets it pass, while finally still disposes the lookup
                                    // client.
                                    throw new DestinationException(MessageCodes.AS3InitializationError, message, false);
                                }
                            }
                            catch (AmazonS3Exception ex)
                            {
                                // Only a 404 leads to creating the bucket; any other service error
                                // is rethrown unchanged.
                                if (ex.StatusCode == HttpStatusCode.NotFound)
                                {
                                    var bucket = new PutBucketRequest { BucketName = destinationConfiguration.Bucket, BucketRegion = S3Region.US };
                                    s3Client.PutBucket(bucket);
                                    // A newly created bucket is placed in the US region, so the US
                                    // endpoint entry is used. First throws if S3Endpoint.Items
                                    // holds no such entry.
                                    endPointLocation = S3Endpoint.Items.First(x => x.LocationConstraint == S3Endpoint.EndpointLocationUs);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            finally
                            {
                                // The lookup client is needed only here; the second client below
                                // serves the bucket.
                                s3Client.Dispose();
                            }

                            var config = new AmazonS3Config { RegionEndpoint = RegionEndpoint.EnumerableAllRegions.FirstOrDefault(x => x.SystemName == endPointLocation.LocationConstraint), ServiceURL = string.Format("{0}://{1}", destinationConfiguration.UseSsl ? "https" : "http", endPointLocation.Endpoint)};
                            var s3 = AWSClientFactory.CreateAmazonS3Client(destinationConfiguration.AccessKey, destinationConfiguration.SecretKey, config);
                            // The field is assigned only after the client is fully built, so the
                            // unlocked check never sees a utility without its client.
                            _transferUtility = new TransferUtility(s3);
                        }
                    }
                }
                return _transferUtility;
            }
        }

        private void OnDestinationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Releases and drops the cached utility when the destination's configuration object is
            // replaced, so the next access builds a client from the new settings.
            if (sender is S3Destination && e.PropertyName == "Configuration") {CloseConnection();}
        }
    }

}
