/*
 * Holds the serialized Dropbox settings: an OAuth2 token object, a path, and an AccessSecret
 * marked for encryption. AccessToken has no field of its own and is read from and written into
 * Auth2Token. Each setter raises a property change only when the value differs; the destination,
 * its configuration info and the settings control rely on these changes to react to new
 * credentials. The factory overrides build this configuration's info object, a DropboxDestination
 * bound to it and a new settings control. CreateClone starts a copy with the same DestinationId,
 * and CopyTo fills in the Dropbox fields.
 */
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Settings.Defaults;
using Net.Tortevik.BackupCore.XSerialization;
using System.Xml.Serialization;
using System;

namespace Net.Tortevik.Destination.Dropbox
{
    public sealed class DropboxDestinationConfiguration : DestinationConfigurationBase
    {
        #region ctor

        public DropboxDestinationConfiguration()
        {
            InitializeInstance(this);
        }

        public DropboxDestinationConfiguration(Guid destinationId)
        {
            // Unlike the default constructor, this one skips InitializeInstance and only sets
            // DestinationId; CreateClone uses it.
            DestinationId = destinationId;
        }

        private static void InitializeInstance(DropboxDestinationConfiguration configuration)
        {

        }

        #endregion

        #region IDestinationInfo implementation

        public override string Name
        {
            get { return Resources.LocalStrings.DropboxConfigurationName; }
        }

        #endregion

        #region Implementation

        protected override IConfigurationInfo<IDestinationConfiguration> DoCreateConfigurationInfo()
        {
            return new DropboxConfigurationInfo(this);
        }

        protected override IBackupDestination DoCreateDestination()
        {
            return new DropboxDestination { Configuration = this };
        }

        protected override Control CreateConfigurationControl()
        {
            return new DropboxConfigurationControl();
        }

        protected override DestinationConfigurationBase CreateClone()
        {
            return new DropboxDestinationConfiguration(this.DestinationId);
        }

        public override void CopyTo(IDestinationConfiguration configuration)
        {
            base.CopyTo(configuration);

            // The target must be a DropboxDestinationConfiguration; for any other type the cast
            // yields null and the next assignment throws.
            var target = configuration as DropboxDestinationConfiguration;
            target.AccessToken = AccessToken;
            target.AccessSecret = AccessSecret;
            // Auth2Token is assigned after AccessToken, so the target ends with the source's
            // Auth2Token in place of the token object the AccessToken setter just wrote into.
            target.Auth2Token = Auth2Token;
            target.Path = Path;
        }

        #endregion

        #region AccessKey

        [XmlAttribute("AccessToken")]
        [DefaultConfiguration("AccessToken")]
        public string AccessToken
        {
            get
            {
                // A missing token object reads as null.
                return this.Auth2Token?.AccessToken;
            }
            set
            {
                // Setting any value, null included, creates an OAuth2Token when none exists, and
                // that assignment raises an Auth2Token change. The AccessToken change is raised
                // only when the stored string differs. Example: on a fresh configuration, setting
                // "x" raises Auth2Token and then AccessToken.
                this.Auth2Token = this.Auth2Token ?? new OAuth2Token();
                if (this.Auth2Token.AccessToken != value)
                {
                    this.Auth2Token.AccessToken = value;
                    RaisePropertyChanged("AccessToken");
                }
            }
        }

        private string _accessSecret;

        [XmlAttribute("AccessSecret")]
        [XmlEncryption("AccessSecret")]
        [DefaultConfiguration("AccessSecret", IsEncrypted = true)]
        [Obsolete]
        public string AccessSecret
        {
            get { return _accessSecret; }
            set
            {
                if (_accessSecret != value)
                {
                    _accessSecret = value;
                    RaisePropertyChanged("AccessSecret");
                }
            }
        }

        private OAuth2Token _auth2Token;
        [XmlElement("Auth2Token")]
        public OAuth2Token Auth2Token
        {
            get { return _auth2Token; }
            set
            {
                if (_auth2Token != value)
                {
                    _auth2Token = value;
                    RaisePropertyChanged("Auth2Token");
                }
            }
        }

        private string _path;
        [XmlAttribute("Path")]
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                if (_path != value)
                {
                    _path = value;
                    RaisePropertyChanged("Path");
                }
            }
        }
        #endregion
    }
}
