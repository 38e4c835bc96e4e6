using System;

namespace Net.Tortevik.Destination.Settings.Defaults
{
    /// <summary>
    /// Marks a setting that the program's defaults store keeps under Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DefaultConfigurationAttribute : Attribute
    {
        public DefaultConfigurationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsEncrypted { get; set; }
    }
}
