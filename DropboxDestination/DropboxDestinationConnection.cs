/*
 * Owns the DropboxClient for one destination. OpenConnection creates it on first need from the
 * configured access token, with its own HttpClient. CloseConnection disposes both and clears the
 * client, so the next open builds a new one.
 */
using Net.Tortevik.Destination.Core;
using Dropbox.Api;
using System.Net.Http;
using System;

namespace Net.Tortevik.Destination.Dropbox
{
    public sealed class DropboxDestinationConnection : DestinationConnectionBase
    {
        #region ctor
        public DropboxDestinationConnection(IBackupDestination destination)
            : base(destination)
        {
            this.Destination = destination;
        }

        public IBackupDestination Destination
        {
            get;
            private set;
        }
        #endregion

        #region Connection implementation
        public DropboxClient DropboxClient
        {
            get;
            private set;
        }

        protected override void OpenConnection()
        {
            // Double-checked locking: the unlocked test skips the lock once a client exists, and
            // the second test keeps two racing callers from both creating one. SyncRoot is static,
            // so every connection shares this lock.
            if (DropboxClient == null)
            {
                lock (SyncRoot)
                {
                    if (DropboxClient == null)
                    {
                        var configuration = this.Destination.Configuration as DropboxDestinationConfiguration;

                        this.DropboxClient = new DropboxClient(configuration.AccessToken, new DropboxClientConfig()
                        {
                            HttpClient = _httpClient = new HttpClient()
                            {
                                Timeout = TimeSpan.FromMinutes(10)
                            }
                        });
                    }
                }
            }
        }

        protected override void CloseConnection()
        {
            // The client and the HttpClient it was given are both released.
            if (DropboxClient != null)
            {
                DropboxClient.Dispose();
                _httpClient.Dispose();
            }
            DropboxClient = null;
        }
        #endregion

        #region Fields
        private static readonly Object SyncRoot = new Object();

        private HttpClient _httpClient;
        #endregion
    }
}
