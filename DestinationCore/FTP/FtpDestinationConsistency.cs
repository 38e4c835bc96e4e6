/*
 * Runs on each consistency check and adds or removes a single shared error message according to
 * whether a server is set.
 */
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// Reports an error message while no server is set.
    /// </summary>
    public sealed class FtpDestinationConsistency : DestinationConsistencyBase
    {
        public const string ConsistencyCodeServer = "server";

        /// <summary>
        /// The same static message object is used both for adding and for removing.
        /// </summary>
        private static readonly IConsistencyMessage ServerMessage = new DefaultConsistencyMessage(ConsistencyCodeServer, ConsistencyType.Error, "The FTP server is not set", 0);

        public FtpDestinationConsistency(IBackupDestination destination)
            : base(destination)
        {
        }

        protected override void DoCheckConsistency()
        {
            // A null server and an empty one count alike.
            if (string.IsNullOrEmpty(((FtpDestinationConfiguration)Destination.Configuration).Server))
            {
                AddMessage(ServerMessage);
            }
            else
            {
                RemoveMessage(ServerMessage);
            }
        }
    }
}
