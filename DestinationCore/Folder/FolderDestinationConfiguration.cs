/*
 * Holds the folder destination's one setting, Path, which is serialized as an XML attribute and
 * marked for the defaults store. It also acts as the factory for the folder types: its info
 * object, a destination bound to itself, the settings view, and clones that keep the same
 * DestinationId.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Settings.Defaults;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// Local or network folder settings: the folder's path, saved as XML.
    /// </summary>
    public sealed class FolderDestinationConfiguration : DestinationConfigurationBase
    {
        private string _path;

        public FolderDestinationConfiguration()
        {
        }

        /// <summary>
        /// Used by CreateClone to keep the same DestinationId.
        /// </summary>
        public FolderDestinationConfiguration(Guid destinationId)
            : base(destinationId)
        {
        }

        public override string Name
        {
            get { return "Folder"; }
        }

        [XmlAttribute("Path")]
        [DefaultConfiguration("Path")]
        public string Path
        {
            get { return _path; }
            set
            {
                // PropertyChanged is raised only on a real change, so assigning the same path
                // again raises no event and listeners such as FolderConfigurationInfo do no work.
                if (_path != value)
                {
                    _path = value;
                    RaisePropertyChanged("Path");
                }
            }
        }

        public override void CopyTo(IDestinationConfiguration configuration)
        {
            // The base copies its part first. The cast after it throws InvalidCastException for a
            // non-folder target, with the base part already copied.
            base.CopyTo(configuration);
            ((FolderDestinationConfiguration)configuration).Path = Path;
        }

        protected override IConfigurationInfo<IDestinationConfiguration> DoCreateConfigurationInfo()
        {
            return new FolderConfigurationInfo(this);
        }

        protected override IBackupDestination DoCreateDestination()
        {
            return new FolderDestination { Configuration = this };
        }

        protected override Control CreateConfigurationControl()
        {
            return new FolderConfigurationControl();
        }

        protected override DestinationConfigurationBase CreateClone()
        {
            return new FolderDestinationConfiguration(DestinationId);
        }
    }
}
