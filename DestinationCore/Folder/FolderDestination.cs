using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// Backup destination that stores into a local or network folder; its Text shows the folder.
    /// </summary>
    public sealed class FolderDestination : BackupDestinationBase
    {
        private string _text;

        public FolderDestination()
        {
            Name = "Folder";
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
            var configuration = (FolderDestinationConfiguration)Configuration;
            return configuration.ConfigurationInfo.IsSet ? "Folder: " + configuration.Path : "The folder is not set";
        }

        protected override IDestinationConnection CreateConnection()
        {
            return new FolderDestinationConnection(this);
        }

        protected override IDestinationConsistency CreateConsistency()
        {
            return new FolderDestinationConsistency(this);
        }

        protected override IDestinationFiles CreateDestinationFiles()
        {
            return new FolderDestinationFiles(this);
        }

        protected override IDestinationTest CreateTest()
        {
            return new FolderDestinationTest(this);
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
