/*
 * Keeps an IsSet flag for an S3 destination configuration in step with its contents. Attaching a
 * configuration subscribes to its change notifications and computes the flag, and detaching
 * unsubscribes. Edits to the four text settings recompute the flag, which is true as soon as any
 * one of Bucket, Path, AccessKey or SecretKey is non-empty.
 */
using System;
using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.S3
{
    public class S3ConfigurationInfo : ConfigurationInfoBase<S3DestinationConfiguration>
    {
        public S3ConfigurationInfo(S3DestinationConfiguration configuration)
            : base(configuration)
        {
        }

        protected override void SetConfiguration(IDestinationConfiguration configuration)
        {
            ((INotifyPropertyChanged)configuration).PropertyChanged += OnConfigurationPropertyChanged;
            // The 'as' cast yields null for any other configuration type, and EvaluateIsSet turns
            // that null into false.
            IsSet = EvaluateIsSet(configuration as S3DestinationConfiguration);
        }

        protected override void DropConfiguration(IDestinationConfiguration configuration)
        {
            ((INotifyPropertyChanged)configuration).PropertyChanged -= OnConfigurationPropertyChanged;
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var s3Configuration = sender as S3DestinationConfiguration;
            if (s3Configuration != null)
            {
                // Other properties such as Timeout or StorageClass cannot change the flag, so they
                // are ignored here.
                if (e.PropertyName == "Bucket" || e.PropertyName == "Path" || e.PropertyName == "AccessKey" || e.PropertyName == "SecretKey")
                {
                    IsSet = EvaluateIsSet(s3Configuration);
                }
            }
        }

        private static bool EvaluateIsSet(S3DestinationConfiguration configuration)
        {
            if (configuration == null) {return false;}
            // Example: Bucket, AccessKey and SecretKey are empty but Path is "backups", which
            // gives true.
            return !String.IsNullOrEmpty(configuration.Bucket) || !String.IsNullOrEmpty(configuration.Path) || !String.IsNullOrEmpty(configuration.AccessKey) || !String.IsNullOrEmpty(configuration.SecretKey);
        }
    }
}
