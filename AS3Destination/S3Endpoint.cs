/*
 * Holds a fixed catalog of S3 regions, each entry pairing a location constraint with an endpoint
 * hostname and a display region name. The catalog is built once, on the first read of Items, under
 * double-checked locking. The same list instance is then returned to every later caller. The
 * constants name the location constraint strings used to build the entries.
 */
using System.Collections.Generic;

namespace Net.Tortevik.Destination.S3
{
    /// <summary>
    /// S3 storage endpoint.
    /// 
    /// Documentation: http://docs.amazonwebservices.com/AmazonS3/latest/dev/index.html?LocationSelection.html
    /// </summary>
    class S3Endpoint
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="locationConstraint">Location constraint value.</param>
        /// <param name="endpoint">Endpoint hostname.</param>
        /// <param name="region">Region string.</param>
        public S3Endpoint(string locationConstraint, string endpoint, string region)
        {
            // Values are stored as given, with no checks, so null or empty strings are kept.
            LocationConstraint = locationConstraint;
            Endpoint = endpoint;
            Region = region;
        }

        /// <summary>
        /// Location constraint value.
        /// </summary>
        public string LocationConstraint { get; private set; }

        /// <summary>
        /// Endpoint hostname.
        /// </summary>
        public string Endpoint { get; private set; }

        /// <summary>
        /// Endpoint description.
        /// </summary>
        public string Region { get; private set; }

        /// <summary>
        /// Location constraint - "US".
        /// </summary>
        public const string EndpointLocationUs = "US";
        /// <summary>
        /// Location constraint - "us-west-1".
        /// </summary>
        public const string EndpointLocationUsWest1 = "us-west-1";
        /// <summary>
        /// Location constraint - "us-west-2".
        /// </summary>
        public const string EndpointLocationUsWest2 = "us-west-2";
        /// <summary>
        /// Location constraint - "EU".
        /// </summary>
        public const string EndpointLocationEu = "EU";
        /// <summary>
        /// Location constraint - "eu-west-1".
        /// </summary>
        public const string EndpointLocationEuWest1 = "eu-west-1";
        /// <summary>
        /// Location constraint - "eu-central-1".
        /// </summary>
        public const string EndpointLocationEuCentral1 = "eu-central-1";
        /// <summary>
        /// Location constraint - "ap-southeast-1".
        /// </summary>
        public const string EndpointLocationApSouthEast1 = "ap-southeast-1";
        /// <summary>
        /// Location constraint - "ap-southeast-2".
        /// </summary>
        public const string EndpointLocationApSouthEast2 = "ap-southeast-2";
        /// <summary>
        /// Location constraint - "ap-northeast-1".
        /// </summary>
        public const string EndpointLocationApNorthEast1 = "ap-northeast-1";
        /// <summary>
        /// Location constraint - "sa-east-1".
        /// </summary>
        public const string EndpointLocationSaEast1 = "sa-east-1";

        /// <summary>
        /// Lock shared by all threads, so only one of them builds the endpoint list.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Volatile so that a thread reading outside the lock sees either null or the fully built
        /// list, never a list published before its entries were added.
        /// </summary>
        private static volatile List<S3Endpoint> _items;

        /// <summary>
        /// Gets a list with available S3 endpoints.
        /// </summary>
        public static List<S3Endpoint> Items
        {
            get
            {
                // Fast path: once the list exists, reads skip the lock entirely.
                if (_items == null)
                {
                    lock (SyncRoot)
                    {
                        // Checked again inside the lock because another thread may have built the
                        // list while this one waited; without this check the list would be rebuilt
                        // and replaced.
                        if (_items == null)
                        {
                            // Entries go into a local list first and are published only when
                            // complete, so no reader can see a partial catalog.
                            var items = new List<S3Endpoint>();

                            // Entries keep this insertion order, which differs from the order of
                            // the constants: us-west-2 comes before us-west-1, and Sydney comes
                            // last.
                            items.Add(new S3Endpoint(EndpointLocationUs, 
                                "s3.amazonaws.com", "US Standard"));
                            items.Add(new S3Endpoint(EndpointLocationUsWest2, 
                                "s3-us-west-2.amazonaws.com", "US West (Oregon)"));
                            items.Add(new S3Endpoint(EndpointLocationUsWest1, 
                                "s3-us-west-1.amazonaws.com", "US West (Northern California)"));
                            // The "EU" and "eu-west-1" constraints map to the same Ireland
                            // hostname and region name, so two entries share one endpoint.
                            items.Add(new S3Endpoint(EndpointLocationEu, 
                                "s3-eu-west-1.amazonaws.com", "EU (Ireland)"));
                            items.Add(new S3Endpoint(EndpointLocationEuWest1, 
                                "s3-eu-west-1.amazonaws.com", "EU (Ireland)"));
                            items.Add(new S3Endpoint(EndpointLocationEuCentral1, 
                                "s3-eu-central-1.amazonaws.com", "EU (Frankfurt)"));
                            items.Add(new S3Endpoint(EndpointLocationApSouthEast1, 
                                "s3-ap-southeast-1.amazonaws.com", "Asia Pacific (Singapore)"));
                            items.Add(new S3Endpoint(EndpointLocationApNorthEast1, 
                                "s3-ap-northeast-1.amazonaws.com", "Asia Pacific (Tokyo)"));
                            items.Add(new S3Endpoint(EndpointLocationSaEast1, 
                                "s3-sa-east-1.amazonaws.com", "South America (Sao Paulo)"));
                            items.Add(new S3Endpoint(EndpointLocationApSouthEast2, 
                                "s3-ap-southeast-2.amazonaws.com", "Asia Pacific (Sydney)"));

                            // Assigning the finished list last is what makes it visible to other
                            // threads.
                            _items = items;
                        }
                    }
                }

                // Callers share this one mutable list, and nothing copies or wraps it, so adding
                // or removing items changes the catalog for everyone.
                return _items;
            }
        }
    }
}
