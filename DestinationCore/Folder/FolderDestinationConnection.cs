using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// A folder needs no connection: opening and closing do nothing.
    /// </summary>
    public sealed class FolderDestinationConnection : DestinationConnectionBase
    {
        public FolderDestinationConnection(IBackupDestination destination)
            : base(destination)
        {
        }

        protected override void OpenConnection()
        {
        }

        protected override void CloseConnection()
        {
        }
    }
}
