/*
 * Holds the settings for one FTP destination and plugs FTP into the destination framework by
 * making the completeness tracker, the destination, the editing control and clones. Each property
 * raises PropertyChanged only when its value really changes, and FtpConfigurationInfo listens for
 * those events. The values are stored as XML attributes, and the password carries the
 * XmlEncryption marking as well.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Net.Tortevik.BackupCore.XSerialization;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Settings.Defaults;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// FTP server settings: host, port, user name, password and the remote folder, saved as XML.
    /// </summary>
    public sealed class FtpDestinationConfiguration : DestinationConfigurationBase
    {
        private string _server;
        /// <summary>
        /// A new configuration starts at 21, the standard FTP control port.
        /// </summary>
        private int _port = 21;
        private string _user;
        private string _password;
        private string _path;

        public FtpDestinationConfiguration()
        {
        }

        /// <summary>
        /// Used by CreateClone to keep the same DestinationId.
        /// </summary>
        public FtpDestinationConfiguration(Guid destinationId)
            : base(destinationId)
        {
        }

        /// <summary>
        /// This is the same for every instance and matches the Name that FtpDestination gives
        /// itself.
        /// </summary>
        public override string Name
        {
            get { return "FTP"; }
        }

        [XmlAttribute("Server")]
        [DefaultConfiguration("Server")]
        public string Server
        {
            get { return _server; }
            set
            {
                // Comparing first means that assigning an equal value raises no event, so
                // listeners such as FtpConfigurationInfo are not triggered for nothing.
                if (_server != value)
                {
                    _server = value;
                    RaisePropertyChanged("Server");
                }
            }
        }

        [XmlAttribute("Port")]
        [DefaultConfiguration("Port")]
        public int Port
        {
            get { return _port; }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    RaisePropertyChanged("Port");
                }
            }
        }

        [XmlAttribute("User")]
        [DefaultConfiguration("User")]
        public string User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    RaisePropertyChanged("User");
                }
            }
        }

        /// <summary>
        /// Marked for encryption both in the XML and as a default value, while the field itself
        /// holds plain text.
        /// </summary>
        [XmlAttribute("Password")]
        [XmlEncryption("Password")]
        [DefaultConfiguration("Password", IsEncrypted = true)]
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        [XmlAttribute("Path")]
        [DefaultConfiguration("Path")]
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    _path = value;
                    RaisePropertyChanged("Path");
                }
            }
        }

        public override void CopyTo(IDestinationConfiguration configuration)
        {
            // The base copies the shared settings first; the cast then requires the target to be
            // an FTP configuration, or it throws InvalidCastException.
            base.CopyTo(configuration);
            var ftp = (FtpDestinationConfiguration)configuration;
            // Copying goes through the setters, so the target raises PropertyChanged for each
            // value that differs.
            ftp.Server = Server;
            ftp.Port = Port;
            ftp.User = User;
            ftp.Password = Password;
            ftp.Path = Path;
        }

        protected override IConfigurationInfo<IDestinationConfiguration> DoCreateConfigurationInfo()
        {
            return new FtpConfigurationInfo(this);
        }

        protected override IBackupDestination DoCreateDestination()
        {
            // The new destination is given this configuration object itself.
            return new FtpDestination { Configuration = this };
        }

        protected override Control CreateConfigurationControl()
        {
            return new FtpConfigurationControl();
        }

        protected override DestinationConfigurationBase CreateClone()
        {
            return new FtpDestinationConfiguration(DestinationId);
        }
    }
}
