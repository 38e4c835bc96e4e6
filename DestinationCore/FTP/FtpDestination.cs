/*
 * The FTP kind of backup destination: it names itself "FTP", builds its FTP connection,
 * consistency, file and test parts, and describes itself from its configuration.
 */
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// Backup destination that stores on an FTP server; its Text shows the server and the folder.
    /// </summary>
    public sealed class FtpDestination : ConfigurationTextDestinationBase
    {
        public FtpDestination()
        {
            Name = "FTP";
        }

        protected override string EvaluateText()
        {
            // Configuration must be an FtpDestinationConfiguration, or this cast throws.
            var configuration = (FtpDestinationConfiguration)Configuration;
            // With Server srv and Path data this gives "FTP: srv/data"; while the server is unset,
            // the fixed message is shown instead.
            return configuration.ConfigurationInfo.IsSet ? string.Format("FTP: {0}/{1}", configuration.Server, configuration.Path) : "The FTP server is not set";
        }

        protected override IDestinationConnection CreateConnection()
        {
            return new FtpDestinationConnection(this);
        }

        protected override IDestinationConsistency CreateConsistency()
        {
            return new FtpDestinationConsistency(this);
        }

        protected override IDestinationFiles CreateDestinationFiles()
        {
            return new FtpDestinationFiles(this);
        }

        protected override IDestinationTest CreateTest()
        {
            return new FtpDestinationTest(this);
        }
    }
}
