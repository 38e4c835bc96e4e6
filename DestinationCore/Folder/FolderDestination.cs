/*
 * A backup destination backed by a folder path. It reads its FolderDestinationConfiguration to
 * build its display text, and it creates the folder-specific connection, consistency check, file
 * operations and test, each bound to this destination.
 */
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// Backup destination that stores into a local or network folder; its Text shows the folder.
    /// </summary>
    public sealed class FolderDestination : ConfigurationTextDestinationBase
    {
        public FolderDestination()
        {
            Name = "Folder";
        }

        protected override string EvaluateText()
        {
            // The cast throws InvalidCastException if Configuration is not a folder configuration.
            // Text switches to the not-set message while the configuration info reports no path.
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
    }
}
