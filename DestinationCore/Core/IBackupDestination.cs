using System.ComponentModel;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// A place where backups are stored: its configuration and the parts that work on it.
    /// </summary>
    public interface IBackupDestination : INotifyPropertyChanged
    {
        string Name { get; }

        string Text { get; }

        bool IsBusy { get; }

        IDestinationConfiguration Configuration { get; set; }

        IDestinationConnection Connection { get; }

        IDestinationConsistency Consistency { get; }

        IDestinationFiles Files { get; }

        IDestinationTest Test { get; }

        DestinationLogger Logger { get; }

        bool CheckExecution(out string message);
    }
}
