/*
 * Maps storage class names to S3StorageClass values and offers a list of two classes, each paired
 * with a localized label. The list is built lazily for each instance under double-checked locking
 * and reused afterwards.
 */
using System;
using System.Collections.Generic;
using Amazon.S3;
using Net.Tortevik.Destination.S3.Resources;


namespace Net.Tortevik.Destination.S3
{
    /// <summary>
    /// AWS storage classes.
    /// </summary>
    public class S3StorageClasses
    {
        /// <summary>
        /// Each instance has its own lock and cache, so separate instances build separate lists.
        /// </summary>
        private readonly object _syncRoot = new object();

        private volatile List<KeyValuePair<S3StorageClass, string>> _storageClasses;

        /// <summary>
        /// Finds storage class by name.
        /// </summary>
        public static S3StorageClass FindValue(string name)
        {
            S3StorageClass value;
            // Matching is case-insensitive: "standard" and "STANDARD" both give Standard.
            if ("Standard".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                value = S3StorageClass.Standard;
            }
            else if ("ReducedRedundancy".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                value = S3StorageClass.ReducedRedundancy;
            }
            else
            {
                // Any other name is passed on to the SDK's own FindValue.
                value = S3StorageClass.FindValue(name);
            }

            return value;
        }

        /// <summary>
        /// Gets list of storage classes.
        /// </summary>
        public List<KeyValuePair<S3StorageClass, string>> StorageClasses
        {
            get
            {
                if (_storageClasses == null)
                {
                    lock (_syncRoot)
                    {
                        if (_storageClasses == null)
                        {
                            // Labels are looked up once, when the list is first built, and are
                            // kept from then on.
                            var items = new List<KeyValuePair<S3StorageClass, string>>();
                            items.Add(new KeyValuePair<S3StorageClass, string>(S3StorageClass.Standard, LocalStrings.S3StorageClassStandard));
                            items.Add(new KeyValuePair<S3StorageClass, string>(S3StorageClass.ReducedRedundancy, LocalStrings.S3StorageClassReducedRedundancy));
                            _storageClasses = items;
                        }
                    }
                }

                // Only Standard and ReducedRedundancy are listed, even though FindValue passes
                // other names on to the SDK.
                return _storageClasses;
            }
        }
    }
}
