/*
 * Holds the settings for an S3 backup destination and raises a property change notification
 * whenever one of them changes. Both constructors apply the same defaults: text settings start
 * empty, storage class is Standard, timeout is four hours and SSL is on. The class also acts as
 * the factory for the matching configuration info, destination, editing control and clone. CopyTo
 * moves every setting onto another instance, and XML attributes on the properties control how each
 * value is stored.
 */
using Amazon.S3;
using Net.Tortevik.BackupCore.XSerialization;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Settings.Defaults;
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using S3Resources = Net.Tortevik.Destination.S3.Resources.LocalStrings;

namespace Net.Tortevik.Destination.S3
{
    /// <summary>
    /// The S3 destination configuration
    /// </summary>
    public class S3DestinationConfiguration : DestinationConfigurationBase
    {
        /// <summary>
        /// Also the lower bound for Timeout: the setter raises any smaller value to this one.
        /// </summary>
        private const int DefaultTimeout = 4 * 60 * 60 * 1000; // 4 hours
        private string _accessKey;
        private string _secretKey;
        private string _bucket;
        private string _path;
        private int _timeout;
        private S3StorageClass _storageClass;
        private bool _useSsl;
        private bool _serverSideEncryption;
        private byte? _maxConcurrentUploads;
        public const byte DefaultMaxConcurrentUploads = 4;
        /// <summary>
        /// Null means no explicit chunk size has been chosen; DefaultChunkSize holds the fallback
        /// value of 16.
        /// </summary>
        private int? _chunkSize;
        public const int DefaultChunkSize = 16;

        /// <summary>
        /// Initializes a new instance of the <see cref="S3DestinationConfiguration"/> class.
        /// </summary>
        public S3DestinationConfiguration()
        {
            // Defaults are applied through the property setters, so each one raises a change
            // notification on the new instance.
            InitializeInstance(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S3DestinationConfiguration"/> class.
        /// </summary>
        public S3DestinationConfiguration(Guid destinationId)
            : base(destinationId)
        {
            InitializeInstance(this);
            DestinationId = destinationId;
        }

        private static void InitializeInstance(S3DestinationConfiguration configuration)
        {
            // Text settings start empty rather than null, and the setters keep that true for later
            // assignments of null.
            configuration.AccessKey = string.Empty;
            configuration.SecretKey = string.Empty;
            configuration.Bucket = string.Empty;
            configuration.Path = string.Empty;
            // ServerSideEncryption, MaxConcurrentUploads and ChunkSize are not set here, so they
            // start at false, null and null.
            configuration.StorageClass = S3StorageClass.Standard;
            configuration.Timeout = DefaultTimeout;
            configuration.UseSsl = true;
        }

        /// <summary>
        /// Gets a configuration name
        /// </summary>
        public override string Name
        {
            get { return S3Resources.S3ConfigurationName; }
        }

        /// <summary>
        /// Creates a new configuration info
        /// </summary>
        protected override IConfigurationInfo<IDestinationConfiguration> DoCreateConfigurationInfo()
        {
            return new S3ConfigurationInfo(this);
        }

        protected override IBackupDestination DoCreateDestination()
        {
            // Each call returns a new destination whose Configuration is this same instance, not a
            // copy.
            var destination = new S3Destination {Configuration = this};
            return destination;
        }

        protected override Control CreateConfigurationControl()
        {
            return new S3ConfigurationControl();
        }

        protected override DestinationConfigurationBase CreateClone()
        {
            // The clone carries the same DestinationId but only default settings; CopyTo is what
            // transfers the current values.
            return new S3DestinationConfiguration(DestinationId);
        }

        /// <summary>
        /// Copies the given configuration parameters to the target configuration
        /// </summary>
        /// <param name="configuration">A target configuration</param>
        public override void CopyTo(IDestinationConfiguration configuration)
        {
            base.CopyTo(configuration);
            // The target must be an S3DestinationConfiguration, since the result of this cast is
            // dereferenced without a check.
            var target = configuration as S3DestinationConfiguration;
            target.AccessKey = AccessKey;
            target.SecretKey = SecretKey;
            target.Bucket = Bucket;
            // Each assignment goes through the target's setter. Only values that differ raise
            // notifications there, and Timeout is again raised to at least the default.
            target.StorageClass = StorageClass;
            target.Path = Path;
            target.Timeout = Timeout;
            target.UseSsl = UseSsl;
            target.ServerSideEncryption = ServerSideEncryption;
            target.MaxConcurrentUploads = MaxConcurrentUploads;
            target.ChunkSize = ChunkSize;
        }

        /// <summary>
        /// Access key
        /// </summary>
        [XmlAttribute("AccessKey")]
        [DefaultConfiguration("AccessKey")]
        public string AccessKey
        {
            get
            {
                return _accessKey;
            }
            set
            {
                // The comparison uses the raw value while null is stored as an empty string, so
                // AccessKey never returns null once initialized.
                if (_accessKey != value)
                {
                    _accessKey = value ?? String.Empty;
                    RaisePropertyChanged("AccessKey");
                }
            }
        }

        /// <summary>
        /// Secret Key
        /// </summary>
        [XmlAttribute("SecretKey")]
        [XmlEncryption("SecretKey")]
        [DefaultConfiguration("SecretKey", IsEncrypted = true)]
        public string SecretKey
        {
            get
            {
                return _secretKey;
            }
            set
            {
                if (_secretKey != value)
                {
                    // Null is stored as an empty string, the same as for the other text settings.
                    _secretKey = value ?? String.Empty;
                    RaisePropertyChanged("SecretKey");
                }
            }
        }

        /// <summary>
        /// Bucket
        /// </summary>
        [XmlAttribute("Bucket")]
        [DefaultConfiguration("Bucket")]
        public string Bucket
        {
            get { return _bucket; }
            set
            {
                if (_bucket != value)
                {
                    _bucket = value ?? String.Empty;
                    RaisePropertyChanged("Bucket");
                }
            }
        }

        /// <summary>
        /// Path
        /// </summary>
        [XmlAttribute("Path")]
        [DefaultConfiguration("Path")]
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    _path = value ?? String.Empty;
                    RaisePropertyChanged("Path");
                }
            }
        }


        /// <summary>
        /// Timeout
        /// </summary>
        [XmlAttribute("Timeout")]
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                if (_timeout != value)
                {
                    // Example: setting 60000 stores 14400000, the default, while setting 18000000
                    // stores it unchanged.
                    _timeout = Math.Max(value, DefaultTimeout);
                    RaisePropertyChanged("Timeout");
                }
            }
        }

        /// <summary>
        /// Gets or sets StorageClass
        /// </summary>
        [XmlAttribute("StorageClass")]
        [DefaultConfiguration("StorageClass")]
        public S3StorageClass StorageClass
        {
            get { return _storageClass; }
            set
            {
                if (_storageClass != value)
                {
                    _storageClass = value;
                    RaisePropertyChanged("StorageClass");
                }
            }
        }

        /// <summary>
        /// Gets or sets UseSsl
        /// </summary>
        [XmlAttribute("UseSsl")]
        public bool UseSsl
        {
            get { return _useSsl; }
            set
            {
                if (_useSsl != value)
                {
                    _useSsl = value;
                    RaisePropertyChanged("UseSsl");
                }
            }
        }

        /// <summary>
        /// Gets or sets ServerSideEncryption
        /// </summary>
        [XmlAttribute("ServerSideEncryption")]
        [DefaultConfiguration("ServerSideEncryption")]
        public bool ServerSideEncryption
        {
            get { return _serverSideEncryption; }
            set
            {
                if (_serverSideEncryption != value)
                {
                    _serverSideEncryption = value;
                    RaisePropertyChanged("ServerSideEncryption");
                }
            }
        }

        /// <summary>
        /// Gets or sets MaxConcurrentUploads
        /// </summary>
        [XmlAttribute("MaxConcurrentUploads")]
        public byte? MaxConcurrentUploads
        {
            get { return _maxConcurrentUploads; }
            set
            {
                // Both sides are lifted to int? so that null and numbers compare by value: null to
                // 4 counts as a change, 4 to 4 does not.
                if ((int?)_maxConcurrentUploads != (int?)value)
                {
                    _maxConcurrentUploads = value;
                    RaisePropertyChanged("MaxConcurrentUploads");
                }
            }
        }

        /// <summary>
        /// Gets or sets ChunkSize
        /// </summary>
        [XmlAttribute("ChunkSize")]
        public int? ChunkSize
        {
            get { return _chunkSize; }
            set
            {
                // Nullable inequality treats null as differing from any number, so clearing the
                // chunk size raises a notification.
                if (_chunkSize != value)
                {
                    _chunkSize = value;
                    RaisePropertyChanged("ChunkSize");
                }
            }
        }
    }
}
