/*
 * SOAP proxy for one operation of a mail relay web service. The call is serialized as a
 * document-style request under the relay's namespace and sent to the proxy's Url.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Net.Tortevik.BackupCore.SendMail
{
    /// <summary>
    /// Client of the hosted mail relay's SOAP web service.
    /// </summary>
    [WebServiceBinding(Name = "SendMailSoap", Namespace = "http://mail-relay.example/")]
    public class SendMail : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://mail-relay.example/SendGuidAndMachineNameWithLocalTime", RequestNamespace = "http://mail-relay.example/", ResponseNamespace = "http://mail-relay.example/")]
        public void SendGuidAndMachineNameWithLocalTime(string guid, string to, string subject, string body, string userId, string machineName, DateTime localTime)
        {
            // Arguments are sent in the operation's parameter order; nothing is returned.
            Invoke("SendGuidAndMachineNameWithLocalTime", new object[] { guid, to, subject, body, userId, machineName, localTime });
        }
    }
}
