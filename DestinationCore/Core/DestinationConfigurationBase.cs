/*
 * Holds the settings that every destination configuration shares and raises PropertyChanged when
 * Title, JobDescription or KeepInfo change to a different value. Subclasses supply four factories:
 * the configuration info, the destination, the settings view and an empty clone. Clone asks for
 * the empty instance and then fills it through CopyTo, so a subclass's CopyTo override extends the
 * base copy. DestinationId, Title and KeepInfo are XML-serialized; ConfigurationInfo and
 * JobDescription are not.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// Base of every destination configuration.
    /// </summary>
    public abstract class DestinationConfigurationBase : IDestinationConfiguration
    {
        private readonly IConfigurationInfo<IDestinationConfiguration> _configurationInfo;
        private IJobDescription _jobDescription;
        private DefaultBackupKeepInfo _keepInfo;
        private string _title;

        /// <summary>
        /// A new configuration gets a fresh random identifier.
        /// </summary>
        protected DestinationConfigurationBase()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// The configuration info is made here, so it follows the configuration before anything
        /// else that listens to it.
        /// </summary>
        protected DestinationConfigurationBase(Guid destinationId)
        {
            DestinationId = destinationId;
            // A virtual call from the base constructor: the subclass factory runs before the
            // subclass constructor body, with DestinationId already set.
            _configurationInfo = DoCreateConfigurationInfo();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [XmlAttribute("DestinationId")]
        public Guid DestinationId { get; set; }

        public abstract string Name { get; }

        [XmlAttribute("Title")]
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        [XmlIgnore]
        public IConfigurationInfo<IDestinationConfiguration> ConfigurationInfo
        {
            get { return _configurationInfo; }
        }

        [XmlIgnore]
        public IJobDescription JobDescription
        {
            get { return _jobDescription; }
            set
            {
                if (_jobDescription != value)
                {
                    _jobDescription = value;
                    RaisePropertyChanged("JobDescription");
                }
            }
        }

        [XmlElement("KeepInfo")]
        public DefaultBackupKeepInfo KeepInfo
        {
            get { return _keepInfo; }
            set
            {
                // Compared by reference, so changing KeepCount inside the same object raises no
                // PropertyChanged.
                if (_keepInfo != value)
                {
                    _keepInfo = value;
                    RaisePropertyChanged("KeepInfo");
                }
            }
        }

        public IBackupDestination CreateDestination()
        {
            return DoCreateDestination();
        }

        public IDestinationConfiguration Clone()
        {
            // CreateClone returns an empty instance. CopyTo does not copy DestinationId, so the
            // clone keeps whatever identifier CreateClone gives it.
            var clone = CreateClone();
            CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// Copies what the base holds; the keep settings are copied, not shared, so a clone can be
        /// edited on its own.
        /// </summary>
        public virtual void CopyTo(IDestinationConfiguration configuration)
        {
            // JobDescription is shared by reference; the target must be a
            // DestinationConfigurationBase, or the Title cast below throws.
            configuration.JobDescription = JobDescription;
            configuration.KeepInfo = KeepInfo == null ? null : new DefaultBackupKeepInfo { KeepCount = KeepInfo.KeepCount };
            ((DestinationConfigurationBase)configuration).Title = Title;
        }

        internal Control CreateControl()
        {
            // Internal door to the protected factory; ConfigurationControl calls it to build the
            // settings view.
            return CreateConfigurationControl();
        }

        protected abstract IConfigurationInfo<IDestinationConfiguration> DoCreateConfigurationInfo();

        protected abstract IBackupDestination DoCreateDestination();

        protected abstract Control CreateConfigurationControl();

        protected abstract DestinationConfigurationBase CreateClone();

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
