/*
 * Keeps the destination's consistency messages in step with its folder path. Each check adds one
 * error message while Path is null or empty, and removes it once a path is set.
 */
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// Reports an error message while no folder is set.
    /// </summary>
    public sealed class FolderDestinationConsistency : DestinationConsistencyBase
    {
        public const string ConsistencyCodePath = "path";

        /// <summary>
        /// A single shared instance, so the same object is added and later removed across checks.
        /// </summary>
        private static readonly IConsistencyMessage PathMessage = new DefaultConsistencyMessage(ConsistencyCodePath, ConsistencyType.Error, "The folder is not set", 0);

        public FolderDestinationConsistency(IBackupDestination destination)
            : base(destination)
        {
        }

        protected override void DoCheckConsistency()
        {
            if (string.IsNullOrEmpty(((FolderDestinationConfiguration)Destination.Configuration).Path))
            {
                AddMessage(PathMessage);
            }
            else
            {
                RemoveMessage(PathMessage);
            }
        }
    }
}
