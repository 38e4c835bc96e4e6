/*
 * Tracks whether a folder configuration is complete: IsSet is true exactly while Path is neither
 * null nor empty. It subscribes to the configuration's PropertyChanged when attached and
 * unsubscribes when dropped, and it recomputes IsSet on each Path change.
 */
using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// The folder destination is set once its path is.
    /// </summary>
    public class FolderConfigurationInfo : ConfigurationInfoBase<FolderDestinationConfiguration>
    {
        public FolderConfigurationInfo(FolderDestinationConfiguration configuration)
            : base(configuration)
        {
        }

        protected override void SetConfiguration(IDestinationConfiguration configuration)
        {
            configuration.PropertyChanged += OnConfigurationPropertyChanged;
            // This is computed at attach time too, because a path that is already set raises no
            // further change event.
            IsSet = !string.IsNullOrEmpty(Configuration.Path);
        }

        protected override void DropConfiguration(IDestinationConfiguration configuration)
        {
            configuration.PropertyChanged -= OnConfigurationPropertyChanged;
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Path")
            {
                IsSet = !string.IsNullOrEmpty(Configuration.Path);
            }
        }
    }
}
