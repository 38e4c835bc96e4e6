/*
 * Tracks whether a Dropbox configuration holds credentials. IsSet is computed when the
 * configuration is attached, and again whenever AccessToken or AccessSecret changes, through a
 * handler added in SetConfiguration and removed in DropConfiguration. It also reports the largest
 * file size allowed for this destination.
 */
using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Dropbox
{
    public class DropboxConfigurationInfo : ConfigurationInfoBase<DropboxDestinationConfiguration>
    {
        #region ctor

        public DropboxConfigurationInfo(DropboxDestinationConfiguration configuration)
            : base(configuration)
        {

        }

        #endregion

        #region Implementation

        protected override void SetConfiguration(IDestinationConfiguration configuration)
        {
            configuration.PropertyChanged += OnConfigurationPropertyChanged;
            this.IsSet = EvaluateIsSet(this.Configuration);
        }

        protected override void DropConfiguration(IDestinationConfiguration configuration)
        {
            configuration.PropertyChanged -= OnConfigurationPropertyChanged;
        }

        protected override long? DoGetMaxFileSize()
        {
            // 10 × 1024³ − 1024 = 10,737,417,216 bytes, which is 10 GiB less 1 KiB.
            return 10L * 1024 * 1024 * 1024 - 1024;
        }

        #endregion

        #region Implementation

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AccessToken" || e.PropertyName == "AccessSecret")
            {
                this.IsSet = EvaluateIsSet(this.Configuration);
            }
        }

        private static bool EvaluateIsSet(DropboxDestinationConfiguration configuration)
        {
            // Either value being non-empty counts as set; both null or empty gives false.
            return !string.IsNullOrEmpty(configuration.AccessToken) || !string.IsNullOrEmpty(configuration.AccessSecret);
        }

        internal bool IsProfileUpdated { get; private set; }

        #endregion

        private readonly object _syncRoot = new object();
    }
}
