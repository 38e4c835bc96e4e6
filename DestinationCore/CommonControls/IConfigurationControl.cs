using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.CommonControls.Configuration
{
    /// <summary>
    /// A plug-in's own settings view, shown by ConfigurationControl.
    /// </summary>
    public interface IConfigurationControl
    {
        IDestinationConfiguration Configuration { get; set; }

        IBackupDestination Destination { get; }

        void UpdateConfiguration();

        int LicenseLevel { get; set; }
    }
}
