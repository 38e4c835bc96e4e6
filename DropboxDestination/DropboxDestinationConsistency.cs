/*
 * Checks that a Dropbox destination is authorized. When its configuration has an access token,
 * read directly or through Auth2Token, the unauthorized error is removed; otherwise it is added.
 * If the configuration is null or of another type, the messages are left as they are.
 */
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Utils;

namespace Net.Tortevik.Destination.Dropbox
{
    public sealed class DropboxDestinationConsistency : DestinationConsistencyBase
    {
        public const string ConsistencyCodeUnauthorized = "auth";

        #region ctor

        public DropboxDestinationConsistency(IBackupDestination destination)
            : base(destination)
        {

        }

        #endregion

        #region IDestinationConsistency implementation

        protected override void DoCheckConsistency()
        {
            var configuration = this.Destination.Configuration as DropboxDestinationConfiguration;

            if (configuration != null)
            {
                AssertConsistency(!string.IsNullOrEmpty(configuration.AccessToken) || !string.IsNullOrEmpty(configuration.Auth2Token?.AccessToken), UnauthorizedMessage);
            }
        }

        private static IConsistencyMessage UnauthorizedMessage
        {
            // Built on first use and kept in a static field, so every consistency instance adds
            // and removes the same message object.
            get { return _unauthorizedMessage ?? (_unauthorizedMessage = new DefaultConsistencyMessage(ConsistencyCodeUnauthorized, ConsistencyType.Error, Resources.LocalStrings.ConsistencyUnauthorized, 0)); }
        }

        #endregion

        #region Implementation

        private void AssertConsistency(bool consistency, IConsistencyMessage message)
        {
            if (consistency)
            {
                RemoveMessage(message);
            }
            else
            {
                AddMessage(message);
            }
        }

        #endregion

        #region Fields

        private static IConsistencyMessage _unauthorizedMessage;
        #endregion
    }
}
