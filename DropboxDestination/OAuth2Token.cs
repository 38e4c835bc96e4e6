using System.Xml.Serialization;

namespace Net.Tortevik.Destination.Dropbox
{
    /// <summary>
    /// The OAuth2 token that signs the destination in to Dropbox.
    /// </summary>
    public class OAuth2Token
    {
        [XmlAttribute("AccessToken")]
        public string AccessToken { get; set; }
    }
}
