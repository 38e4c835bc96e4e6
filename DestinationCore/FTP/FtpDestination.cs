using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// Backup destination that stores on an FTP server; its Text shows the server and the folder.
    /// </summary>
    public sealed class FtpDestination : BackupDestinationBase
    {
        private string _text;

        public FtpDestination()
        {
            Name = "FTP";
        }

        public override string Name { get; protected set; }

        public override string Text
        {
            get { return _text; }
            protected set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        private string EvaluateText()
        {
            var configuration = (FtpDestinationConfiguration)Configuration;
            return configuration.ConfigurationInfo.IsSet ? string.Format("FTP: {0}/{1}", configuration.Server, configuration.Path) : "The FTP server is not set";
        }

        protected override IDestinationConnection CreateConnection()
        {
            return new FtpDestinationConnection(this);
        }

        protected override IDestinationConsistency CreateConsistency()
        {
            return new FtpDestinationConsistency(this);
        }

        protected override IDestinationFiles CreateDestinationFiles()
        {
            return new FtpDestinationFiles(this);
        }

        protected override IDestinationTest CreateTest()
        {
            return new FtpDestinationTest(this);
        }

        protected override void OnConfigurationChanging(IDestinationConfiguration configuration)
        {
            base.OnConfigurationChanging(configuration);
            if (configuration != null)
            {
                configuration.PropertyChanged -= OnConfigurationPropertyChanged;
            }
        }

        protected override void OnConfigurationChanged(IDestinationConfiguration configuration)
        {
            base.OnConfigurationChanged(configuration);
            if (configuration != null)
            {
                configuration.PropertyChanged += OnConfigurationPropertyChanged;
                Text = EvaluateText();
            }
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Text = EvaluateText();
        }
    }
}
