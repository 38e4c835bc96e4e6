using System;

namespace Net.Tortevik.BackupCore.XSerialization
{
    /// <summary>
    /// Marks a value that the program's serializer keeps encrypted under Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XmlEncryptionAttribute : Attribute
    {
        public XmlEncryptionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
