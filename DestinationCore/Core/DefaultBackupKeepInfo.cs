using System.Xml.Serialization;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// How many backups a destination keeps; 0 keeps them all.
    /// </summary>
    public class DefaultBackupKeepInfo
    {
        [XmlAttribute("KeepCount")]
        public int KeepCount { get; set; }
    }
}
