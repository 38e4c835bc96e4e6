using System;
using System.Net;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// Holds the login while open and makes the requests to the configured server.
    /// </summary>
    public sealed class FtpDestinationConnection : DestinationConnectionBase
    {
        public FtpDestinationConnection(IBackupDestination destination)
            : base(destination)
        {
        }

        internal NetworkCredential Credentials { get; private set; }

        protected override void OpenConnection()
        {
            var configuration = (FtpDestinationConfiguration)Destination.Configuration;
            Credentials = new NetworkCredential(configuration.User, configuration.Password);
        }

        protected override void CloseConnection()
        {
            Credentials = null;
        }

        /// <summary>
        /// A passive-mode request for a path on the server; a path ending in "/" names a folder.
        /// </summary>
        internal FtpWebRequest CreateRequest(string path, string method)
        {
            var configuration = (FtpDestinationConfiguration)Destination.Configuration;
            var request = (FtpWebRequest)WebRequest.Create(new UriBuilder(Uri.UriSchemeFtp, configuration.Server, configuration.Port, path).Uri);
            request.Method = method;
            request.Credentials = Credentials;
            request.UsePassive = true;
            return request;
        }
    }
}
