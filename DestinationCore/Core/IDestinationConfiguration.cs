/*
 * Describes one destination's stored settings, its identity and job, and how to make a destination
 * from them or copy them.
 */
using System;
using System.ComponentModel;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// The settings of one destination, as the program keeps them.
    /// </summary>
    public interface IDestinationConfiguration : INotifyPropertyChanged
    {
        /// <summary>
        /// Tells destinations apart where Name cannot, since the FTP configuration returns "FTP"
        /// for every instance.
        /// </summary>
        Guid DestinationId { get; }

        string Name { get; }

        string Title { get; }

        IConfigurationInfo<IDestinationConfiguration> ConfigurationInfo { get; }

        IJobDescription JobDescription { get; set; }

        DefaultBackupKeepInfo KeepInfo { get; set; }

        IBackupDestination CreateDestination();

        IDestinationConfiguration Clone();

        void CopyTo(IDestinationConfiguration configuration);
    }
}
