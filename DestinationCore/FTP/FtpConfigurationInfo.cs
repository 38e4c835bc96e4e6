/*
 * Tracks whether an FTP configuration is complete enough to use, which here means a non-empty
 * Server, and keeps that flag current while attached.
 */
using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// The FTP destination is set once its server is.
    /// </summary>
    public class FtpConfigurationInfo : ConfigurationInfoBase<FtpDestinationConfiguration>
    {
        public FtpConfigurationInfo(FtpDestinationConfiguration configuration)
            : base(configuration)
        {
        }

        protected override void SetConfiguration(IDestinationConfiguration configuration)
        {
            // Subscribing here and unsubscribing in DropConfiguration means a dropped
            // configuration can no longer change this flag.
            configuration.PropertyChanged += OnConfigurationPropertyChanged;
            IsSet = !string.IsNullOrEmpty(Configuration.Server);
        }

        protected override void DropConfiguration(IDestinationConfiguration configuration)
        {
            configuration.PropertyChanged -= OnConfigurationPropertyChanged;
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // No other property can alter IsSet, so only a Server change triggers a recheck.
            if (e.PropertyName == "Server")
            {
                IsSet = !string.IsNullOrEmpty(Configuration.Server);
            }
        }
    }
}
