using System.Collections.Generic;
using System.ComponentModel;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// The job that the program runs with a destination; the program that loads the plug-ins
    /// implements it.
    /// </summary>
    public interface IJobDescription : INotifyPropertyChanged
    {
        ApplicationExecutionMode ExecutionMode { get; }

        int LicenseLevel { get; }

        string UpgradeUrl { get; }

        string ProductName { get; }

        IEnumerable<object> ActiveRequests { get; }
    }

    public enum ApplicationExecutionMode
    {
        RequireLicense,
        DemoMode,
        Trial,
        Backup
    }
}
