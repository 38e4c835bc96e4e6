using System.ComponentModel;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// Base of the core library's own destinations: Text is evaluated anew when a configuration is
    /// set and at each of its changes; the replaced configuration is no longer followed.
    /// </summary>
    public abstract class ConfigurationTextDestinationBase : BackupDestinationBase
    {
        private string _text;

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

        protected abstract string EvaluateText();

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
