// Stand-in for Rebex.Net.Smtp (a paid library): the members Email calls, handing the SMTP work to MailKit.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Rebex.Net
{
    public enum SslMode
    {
        None,
        Implicit,
        Explicit
    }

    public class SmtpSettings
    {
        public string SslServerName { get; set; }
    }

    public class SmtpRejectedRecipient
    {
        public SmtpRejectedRecipient(string address, SmtpException error)
        {
            Address = address;
            Error = error;
        }

        public string Address { get; private set; }

        public SmtpException Error { get; private set; }
    }

    public class SmtpException : Exception
    {
        private readonly SmtpRejectedRecipient[] _rejectedRecipients;

        public SmtpException(string message, Exception innerException, SmtpRejectedRecipient[] rejectedRecipients)
            : base(message, innerException)
        {
            _rejectedRecipients = rejectedRecipients;
        }

        public SmtpRejectedRecipient[] GetRejectedRecipients()
        {
            return _rejectedRecipients;
        }
    }

    public class Smtp : IDisposable
    {
        private readonly Client _client = new Client();

        public Smtp()
        {
            Settings = new SmtpSettings();
        }

        public SmtpSettings Settings { get; private set; }

        /// <summary>
        /// Implicit is TLS from the first byte, Explicit upgrades with STARTTLS, None stays plain;
        /// the certificate is checked against Settings.SslServerName when it is set.
        /// </summary>
        public void Connect(string serverName, int serverPort, SslMode security)
        {
            var options = security == SslMode.Implicit ? SecureSocketOptions.SslOnConnect
                : security == SslMode.Explicit ? SecureSocketOptions.StartTls : SecureSocketOptions.None;
            Run(() =>
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(serverName, serverPort);
                _client.Connect(socket, Settings.SslServerName ?? serverName, serverPort, options);
            });
        }

        public void Login(string userName, string password)
        {
            Run(() => _client.Authenticate(userName, password));
        }

        /// <summary>
        /// Every recipient the server refuses is collected; when any is, the send ends in an
        /// SmtpException that lists them with the server's message.
        /// </summary>
        public void Send(Mail.MailMessage mail)
        {
            var message = new MimeMessage();
            message.From.AddRange(InternetAddressList.Parse(mail.From));
            message.To.AddRange(InternetAddressList.Parse(mail.To));
            message.Subject = mail.Subject;
            // Only From, To, Subject and a plain-text body reach the message, as this stub's
            // MailMessage has no other members, unlike Rebex's MailMessage, which also carries
            // copy recipients, attachments and an HTML body.
            message.Body = new TextPart("plain") { Text = mail.BodyText };
            _client.Rejected.Clear();
            Exception error = null;
            try
            {
                _client.Send(message);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            if (_client.Rejected.Count > 0)
            {
                throw new SmtpException("The recipient(s) was rejected.", error, _client.Rejected.ToArray());
            }
            if (error != null)
            {
                throw new SmtpException(error.Message, error, null);
            }
        }

        public void Dispose()
        {
            if (_client.IsConnected)
            {
                _client.Disconnect(true);
            }
            _client.Dispose();
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                throw new SmtpException(ex.Message, ex, null);
            }
        }

        private class Client : SmtpClient
        {
            public readonly List<SmtpRejectedRecipient> Rejected = new List<SmtpRejectedRecipient>();

            protected override void OnRecipientNotAccepted(MimeMessage message, MailboxAddress mailbox, SmtpResponse response)
            {
                Rejected.Add(new SmtpRejectedRecipient(mailbox.Address, new SmtpException(response.Response, null, null)));
            }
        }
    }
}

namespace Rebex.Mail
{
    public class MailMessage
    {
        public string From { get; set; }

        public string To { get; set; }

        public string Subject { get; set; }

        public string BodyText { get; set; }
    }
}
