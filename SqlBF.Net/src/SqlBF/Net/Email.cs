/*
 * Sends mail either through a web service client bound to a fixed URL, which also carries the
 * license key, user id, machine name and local time, or directly over SMTP using Rebex. SendWebLog
 * and SendFeedback use only the service and send to fixed addresses. TestSMTP runs a raw SMTP
 * login over TCP and returns 0 or the reply code that stopped it. ResolveSmtpError turns some of
 * those codes into text, and RxMail checks comma-separated address lists.
 */
using System;
using System.Net.Mail;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Net.Tortevik.BackupCore.Business;
using Net.Tortevik.BackupCore.Settings;
using Net.Tortevik.BackupCore.SendMail;
using Net.Tortevik.Common;
using Rebex.Net;

namespace SqlBF.Net
{
    public class Email
    {

        #region Constants

        public const string SendMailUrl = "https://mail-relay.example/SendMail.asmx";
        public const string WebLogEmailAddress = "weblog@mail-relay.example";
        public const string ErrorLogEmailAddress = "errorlog@mail-relay.example";

        #endregion

        /// <summary>
        /// Metoda siunčia eilinį pranešimą paštu.
        /// </summary>
        public static void SendEmail(ISmtpInfo smtp, string subject, string body, bool zero, Settings settings, string userId)
        {

            if (smtp == null)
            {
                throw new ArgumentNullException("smtp", "smtp argument cannot be null");
            }

            smtp.AddressTo = smtp.AddressTo.Trim(new[] { ',' });
            string to = smtp.AddressTo;

            // On the service route only AddressTo is read from smtp; the server, port and
            // credentials are ignored.
            if (zero)
            {


                string licenseKey = LicenseData.GetLicenseData(settings).LicenseKey;
                SendMail mail = new SendMail();
                mail.Url = SendMailUrl;
                mail.SendGuidAndMachineNameWithLocalTime(licenseKey, to, subject, body, userId, Environment.MachineName, DateTime.Now);

            }
            else
            {

                var client = new Rebex.Net.Smtp();
                // Gives the TLS layer the host name to check the server certificate against.
                client.Settings.SslServerName = smtp.SmtpServer;
                using (client)
                {
                    SslMode mode;
                    if (smtp.EnableSsl)
                    {
                        // With SSL on, port 465 negotiates TLS as soon as the connection opens,
                        // and any other port upgrades a plain connection with STARTTLS.
                        switch (smtp.SmtpPort)
                        {
                            case 465:
                                mode = SslMode.Implicit;
                                break;
                            default:
                                mode = SslMode.Explicit;
                                break;
                        }
                    }
                    else
                    {
                        mode = SslMode.None;
                    }

                    try
                    {
                        client.Connect(smtp.SmtpServer, smtp.SmtpPort, mode);
                        // An empty or null user name skips login, so the message is sent without
                        // authentication.
                        if (!String.IsNullOrEmpty(smtp.SmtpUser))
                        {
                            client.Login(smtp.SmtpUser, smtp.SmtpPassword);
                        }

                        var message = new Rebex.Mail.MailMessage
                        {
                            From = smtp.AddressFrom,
                            To = smtp.AddressTo,
                            Subject = subject,
                            BodyText = body
                        };
                        client.Send(message);
                    }
                    catch (Rebex.Net.SmtpException ex)
                    {
                        // When recipients were rejected, the error lists at most three of them,
                        // each as "address: reason" or as the bare address. Any other SMTP failure
                        // is rethrown unchanged by the bare throw.
                        var rejectedRecipients = ex.GetRejectedRecipients();
                        if (rejectedRecipients != null && rejectedRecipients.Length > 0)
                        {
                            throw new InvalidOperationException("The recipient(s) was rejected: " + String.Join(", ", rejectedRecipients.Select(x => x.Error == null ? x.Address : String.Format("{0}: {1}", x.Address, x.Error.Message)).Take(3).ToArray()));
                        }

                        throw;
                    }

                }

        }

        }

        /// <summary>
        /// Metoda siunčia pranešimą apie programos veikimą. (web logging)
        /// </summary>
        public static void SendWebLog(string subject, string body, Settings settings, string userId)
        {
            string licenseKey = LicenseData.GetLicenseData(settings).LicenseKey;
            SendMail mail = new SendMail();
            mail.Url = SendMailUrl;
            mail.SendGuidAndMachineNameWithLocalTime(licenseKey, WebLogEmailAddress, subject, body, userId, Environment.MachineName, DateTime.Now);
        }

        /// <summary>
        /// Metoda siunčia atsiliepimą apie programos veikimą.
        /// </summary>
        public static void SendFeedback(string text, Settings settings, string userId)
        {

            string licenseKey = LicenseData.GetLicenseData(settings).LicenseKey;
            SendMail mail = new SendMail();
            mail.Url = SendMailUrl;
            // Feedback always goes to the error log address with the fixed subject "errorlog".
            mail.SendGuidAndMachineNameWithLocalTime(licenseKey, ErrorLogEmailAddress, "errorlog", text, userId, Environment.MachineName, DateTime.Now);

        }

        /// <summary>
        /// Only 334 and 535 get a text explanation; any other code is returned as plain digits, so
        /// 550 gives "550".
        /// </summary>
        public static string ResolveSmtpError(int errnum)
        {

            if (errnum == 334) { return String.Format("Error {0} \r\n{1}", errnum, "Server require authentication"); }

            if (errnum == 535) { return String.Format("Error {0} \r\n{1}", errnum, "Incorrect password or account name"); }

            return errnum.ToString(System.Globalization.CultureInfo.InvariantCulture);

        }

        /// <summary>
        /// Metoda patikrina SMTP nustatymus.
        /// </summary>
        public static int TestSMTP(string server, int port, string username, string password, bool ssl)
        {
            // With SSL on, no connection is made and 0 is returned, the same value a successful
            // test gives.
            if (ssl)
            {
                return 0;
            }
            else
            {

                using (var tcpClient = new System.Net.Sockets.TcpClient())
                {
                    tcpClient.Connect(server, port);
                    System.Net.Sockets.NetworkStream networkStream = tcpClient.GetStream();
                    var writer = new StreamWriter(networkStream);
                    var reader = new StreamReader(networkStream);
                    // EHLO is written before anything is read, so the first line read is the
                    // server's 220 greeting and the EHLO reply lines are still waiting in the
                    // stream.
                    writer.WriteLine("EHLO " + server);
                    writer.Flush();
                    var response = reader.ReadLine();
                    // Every early return hands back the code that did not match, or -1 if the line
                    // was not numeric or the connection closed.
                    if (GetCode(response) != 220) { return GetCode(response); }

                    writer.WriteLine("AUTH LOGIN");
                    writer.Flush();

                    DateTime start = DateTime.Now;
                    // The EHLO reply's 250 lines are skipped; the first other line answers AUTH LOGIN.
                    // After 5 seconds of 250 lines the test gives up and reports 0.
                    while ((response = reader.ReadLine()) != null && GetCode(response) == 250)
                    {
                        if (DateTime.Now.Subtract(start).TotalSeconds > 5) { return 0; }
                    }

                    // A 334 reply here is the server asking for the user name.
                    if (GetCode(response) != 334) { return GetCode(response); }

                    // Credentials are sent as Base64 of their bytes in code page 1251.
                    writer.WriteLine(Convert.ToBase64String(System.Text.Encoding.GetEncoding(1251).GetBytes(username)));
                    writer.Flush();
                    response = reader.ReadLine();

                    if (GetCode(response) != 334) { return GetCode(response); }

                    writer.WriteLine(Convert.ToBase64String(System.Text.Encoding.GetEncoding(1251).GetBytes(password)));
                    writer.Flush();
                    response = reader.ReadLine();

                    // 235 means the login was accepted; a wrong password usually gives 535, which
                    // ResolveSmtpError explains.
                    if (GetCode(response) != 235) { return GetCode(response); }

                    return 0;
                }

            }
        }

        public static Regex RxMail = new Regex(@"^(([a-zA-Z0-9_'+*$%\^&!\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9:]{2,4})+\s*,{1}\s*)*([a-zA-Z0-9_'+*$%\^&!\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9:]{2,4})+$");

        private static int GetCode(string response)
        {
            int code;
            // The code is the text before the first space or hyphen, so both "250 OK" and
            // "250-SIZE" give 250; non-numeric text, or no line at all, gives -1.
            if (response != null && int.TryParse(response.Split(new[] { ' ', '-' })[0], out code))
            {
                return code;
            }

            return -1;
        }


    }

}
