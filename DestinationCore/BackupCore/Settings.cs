using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Net.Tortevik.BackupCore.Settings
{
    /// <summary>
    /// The program's settings, kept as named strings in one XML file; one instance per file.
    /// </summary>
    public class Settings
    {
        private readonly object _syncRoot = new object();
        private readonly Dictionary<string, string> _values;

        public Settings(string fileName)
        {
            FileName = fileName;
            _values = File.Exists(fileName)
                ? XElement.Load(fileName).Elements("Setting").ToDictionary(x => (string)x.Attribute("Name"), x => x.Value)
                : new Dictionary<string, string>();
        }

        public string FileName { get; private set; }

        public string GetString(string name, string defaultValue)
        {
            lock (_syncRoot)
            {
                string value;
                return _values.TryGetValue(name, out value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Stores the value and writes the file at once.
        /// </summary>
        public void SetString(string name, string value)
        {
            lock (_syncRoot)
            {
                _values[name] = value;
                new XElement("Settings", _values.Select(x => new XElement("Setting", new XAttribute("Name", x.Key), x.Value))).Save(FileName);
            }
        }
    }
}
