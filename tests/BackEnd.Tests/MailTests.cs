/*
 * Drives Email against an SMTP server and an HTTPS relay whose locations come from the environment
 * through Stand. SendAndKeep counts the JSON records the SMTP server has kept, sends, waits for a
 * new record and returns the newest one, so each check reads the record of that one message. Other
 * tests run TestSMTP against both the real server and a raw socket that plays scripted replies.
 * They also check the error texts, the address pattern and LicenseData's per-settings record and
 * cached type.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Net.Tortevik.BackupCore.Business;
using Net.Tortevik.BackupCore.License;
using Net.Tortevik.BackupCore.Settings;
using Net.Tortevik.Common;
using SqlBF.Net;
using Xunit;

namespace BackEnd.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Settable ISmtpInfo, so a test can change the port or SSL after Smtp builds it; EnableSsl
        /// starts false.
        /// </summary>
        private class SmtpInfo : ISmtpInfo
        {
            public string AddressTo { get; set; }
            public string AddressFrom { get; set; }
            public string SmtpServer { get; set; }
            public int SmtpPort { get; set; }
            public bool EnableSsl { get; set; }
            public string SmtpUser { get; set; }
            public string SmtpPassword { get; set; }
        }

        /// <summary>
        /// Uses the local server on SMTP_PORT with a fixed sender. With login false the user and
        /// password are empty strings, which the anonymous test expects to mean no login at all.
        /// </summary>
        private static SmtpInfo Smtp(string to, bool login = true)
        {
            return new SmtpInfo
            {
                AddressTo = to,
                AddressFrom = "backup@example.test",
                SmtpServer = "127.0.0.1",
                SmtpPort = Stand.Port("SMTP_PORT"),
                SmtpUser = login ? Stand.Get("SMTP_USER") : string.Empty,
                SmtpPassword = login ? Stand.Get("SMTP_PASSWORD") : string.Empty
            };
        }

        private static string SendAndKeep(SmtpInfo smtp, string subject)
        {
            // The count is taken before sending, so the wait below ends only once this message's
            // record exists. Kept orders records oldest first, so Last is the new one. This relies
            // on nothing else writing meanwhile, and test parallelization is off for the assembly.
            var before = Stand.Kept("SMTP_MAILDIR").Length;
            // The false flag and null settings keep this off the relay path, which the Relay test
            // takes with true and a Settings object.
            Email.SendEmail(smtp, subject, "body of " + subject, false, null, "user-1");
            Stand.WaitFor(() => Stand.Kept("SMTP_MAILDIR").Length > before);
            return Stand.Kept("SMTP_MAILDIR").Last();
        }

        [Fact]
        public void SendEmail_WithLoginToSeveralRecipients_TrimsTrailingComma()
        {
            // The list ends in a comma, and the next assertion expects SendEmail to have removed
            // it from smtp.AddressTo itself.
            var smtp = Smtp("first@example.test, second@example.test,");
            var kept = SendAndKeep(smtp, "several");

            Assert.Equal("first@example.test, second@example.test", smtp.AddressTo);
            // The server's record quotes each recipient separately and the login user; the check
            // assumes SMTP_USER is "backup".
            Assert.Contains("\"first@example.test\"", kept);
            Assert.Contains("\"second@example.test\"", kept);
            Assert.Contains("\"user\": \"backup\"", kept);
            Assert.Contains("Subject: several", kept);
        }

        [Fact]
        public void SendEmail_WithoutLogin_SendsAnonymously()
        {
            var kept = SendAndKeep(Smtp("one@example.test", login: false), "anonymous");

            // With empty credentials no login takes place, so the recorded user is JSON null.
            Assert.Contains("\"user\": null", kept);
        }

        [Fact]
        public void SendEmail_RefusedRecipients_NamesAtMostThree()
        {
            // Four addresses the server refuses and one it accepts. The whole send is expected to
            // fail, with a message that starts at the first refusal and the server's reason, names
            // the third but not the fourth, and so lists at most three.
            var smtp = Smtp("refused1@example.test, refused2@example.test, refused3@example.test, refused4@example.test, ok@example.test");

            var ex = Assert.Throws<InvalidOperationException>(() => Email.SendEmail(smtp, "refused", "body", false, null, "user-1"));

            Assert.StartsWith("The recipient(s) was rejected: refused1@example.test: ", ex.Message);
            Assert.Contains("refused3@example.test", ex.Message);
            Assert.DoesNotContain("refused4@example.test", ex.Message);
        }

        [Fact]
        public void SendEmail_Ssl_ImplicitOn465_ExplicitElsewhere_NoneWhenOff()
        {
            // The TLS cases need the server's own certificate trusted. Disposing the result
            // restores default validation even when an assertion fails.
            using (Stand.TrustStandInCertificate())
            {
                var implicitTls = Smtp("tls@example.test");
                implicitTls.EnableSsl = true;
                // SSL on port 465 expects TLS from the start of the connection. The next case
                // keeps SMTP_PORT with SSL on, and both records are expected to report secure
                // true.
                implicitTls.SmtpPort = 465;
                Assert.Contains("\"secure\": true", SendAndKeep(implicitTls, "implicit"));

                var explicitTls = Smtp("tls@example.test");
                explicitTls.EnableSsl = true;
                Assert.Contains("\"secure\": true", SendAndKeep(explicitTls, "explicit"));

                // With SSL off on the same port, the session is expected to stay unencrypted.
                Assert.Contains("\"secure\": false", SendAndKeep(Smtp("tls@example.test"), "plain"));
            }
        }

        [Fact]
        public void Relay_ReceivesLicenceKeyAddressSubjectBodyUserAndMachine()
        {
            // The relay is reached over HTTPS through the proxy named in RELAY_PROXY, whose
            // records land in RELAY_DIR. UseProxy sets the process-wide default proxy and is not
            // reset afterwards.
            Stand.UseProxy("RELAY_PROXY");
            var settings = new Settings(Path.Combine(Stand.TempDir(), "settings.xml"));
            // The key is set through LicenseData on a settings file in a fresh folder, and every
            // relay record is expected to carry it as "guid".
            LicenseData.GetLicenseData(settings).LicenseKey = "KEY-FROM-SETTINGS";
            var smtp = Smtp("boss@example.test,");

            using (Stand.TrustStandInCertificate())
            {
                // Three calls, each expected to leave one relay record, in call order. True sends
                // this mail through the relay rather than over SMTP.
                Email.SendEmail(smtp, "via relay", "relayed body", true, settings, "user-7");
                Email.SendWebLog("weblog subject", "weblog body", settings, "user-8");
                Email.SendFeedback("feedback text", settings, "user-9");
            }

            // Kept lists oldest first, so reversing, taking three and reversing again gives the
            // three newest records in sending order: mail, web log, feedback.
            var kept = Stand.Kept("RELAY_DIR").Reverse().Take(3).Reverse().ToArray();
            Assert.All(kept, x => Assert.Contains("\"secure\": true", x));
            Assert.All(kept, x => Assert.Contains("\"guid\": \"KEY-FROM-SETTINGS\"", x));
            Assert.All(kept, x => Assert.Contains("\"machineName\": \"" + Environment.MachineName + "\"", x));
            Assert.Contains("\"to\": \"boss@example.test\"", kept[0]);
            Assert.Contains("\"subject\": \"via relay\"", kept[0]);
            Assert.Contains("\"body\": \"relayed body\"", kept[0]);
            Assert.Contains("\"userId\": \"user-7\"", kept[0]);
            // Only the mail record is checked for Email.SendMailUrl. The other two are identified
            // by their fixed addresses, and feedback goes out with the subject "errorlog".
            Assert.Contains("\"url\": \"" + Email.SendMailUrl + "\"", kept[0]);
            Assert.Contains("\"to\": \"" + Email.WebLogEmailAddress + "\"", kept[1]);
            Assert.Contains("\"to\": \"" + Email.ErrorLogEmailAddress + "\"", kept[2]);
            Assert.Contains("\"subject\": \"errorlog\"", kept[2]);
            Assert.Contains("\"body\": \"feedback text\"", kept[2]);
        }

        [Fact]
        public void TestSmtp_GivesZeroForAcceptedAndTheServersCodeOtherwise()
        {
            var port = Stand.Port("SMTP_PORT");
            // Against the real server, an accepted login gives 0 and a wrong password gives the
            // server's reply code, 535.
            Assert.Equal(0, Email.TestSMTP("127.0.0.1", port, Stand.Get("SMTP_USER"), Stand.Get("SMTP_PASSWORD"), false));
            Assert.Equal(535, Email.TestSMTP("127.0.0.1", port, Stand.Get("SMTP_USER"), "wrong", false));

            // A server that says these lines and then waits, open, for the test's answer.
            Func<string, int> answer = lines =>
            {
                // Port 0 yields a free port. TestSMTP runs on a worker because AcceptTcpClient
                // blocks this thread until it connects.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var test = Task.Run(() => Email.TestSMTP("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "any", "any", false));
                using (var client = listener.AcceptTcpClient())
                {
                    var writer = new StreamWriter(client.GetStream());
                    // All the scripted lines go out at once, and nothing the client sends is read.
                    // The connection stays open, so the result comes from the replies rather than
                    // from the socket closing.
                    writer.Write(lines);
                    writer.Flush();
                    // The wait is capped at ten seconds. The client is disposed only after the
                    // result arrives, which keeps the socket open while TestSMTP reads.
                    Assert.True(test.Wait(10000), "TestSMTP did not answer");
                }
                listener.Stop();
                return test.Result;
            };
            // A 554 greeting in place of 220 is expected to come back as is.
            Assert.Equal(554, answer("554 No service here\r\n"));
            Assert.Equal(504, answer("220 ready\r\n250-localhost\r\n250 AUTH PLAIN\r\n504 Unrecognized authentication type\r\n"));
        }

        [Fact]
        public void ResolveSmtpError_AndRxMail()
        {
            // Known codes get "Error <code> ", a CRLF and an explanation, while an unknown code
            // such as 421 comes back as its digits alone.
            Assert.Equal("Error 334 \r\nServer require authentication", Email.ResolveSmtpError(334));
            Assert.Equal("Error 535 \r\nIncorrect password or account name", Email.ResolveSmtpError(535));
            Assert.Equal("421", Email.ResolveSmtpError(421));

            // RxMail accepts one address or a list written with comma and space, each with a dot
            // in the domain. A trailing comma, a host without a dot or a missing @ fails.
            Assert.Matches(Email.RxMail, "one@example.test");
            Assert.Matches(Email.RxMail, "one@example.test, two@mail.example.org");
            Assert.DoesNotMatch(Email.RxMail, "one@example");
            Assert.DoesNotMatch(Email.RxMail, "one@example.test,");
            Assert.DoesNotMatch(Email.RxMail, "no at sign.test");
        }

        [Fact]
        public void LicenseData_OneRecordPerSettings_KeyKeptInSettings_TypeCachedUntilReset()
        {
            // Both Settings objects use the same file, yet the record is shared only for the same
            // Settings instance; a new instance gets a new record.
            var file = Path.Combine(Stand.TempDir(), "settings.xml");
            var settings = new Settings(file);
            var data = LicenseData.GetLicenseData(settings);
            Assert.Same(data, LicenseData.GetLicenseData(settings));
            Assert.NotSame(data, LicenseData.GetLicenseData(new Settings(file)));

            // A fresh file gives an empty key. Setting the key writes through, so a new Settings
            // on the same file reads it back under "LicenseKey".
            Assert.Equal(string.Empty, data.LicenseKey);
            data.LicenseKey = "KEY-1";
            Assert.Equal("KEY-1", new Settings(file).GetString("LicenseKey", null));

            // Before OnGetLicenseType is set, the type reads Free even though a key is stored.
            // Setting the handler afterwards still makes the next read call it.
            Assert.Equal(LicenseType.Free, data.LicenseType);
            var calls = 0;
            data.OnGetLicenseType = (string key, out int number) =>
            {
                calls++;
                number = 1;
                Assert.Equal("KEY-1", key);
                return (LicenseType)5;
            };
            // The handler receives the stored key and returns a type. Two reads make one call
            // because the type is cached, and ResetLicenseType clears the cache so the next read
            // calls the handler again.
            Assert.Equal((LicenseType)5, data.LicenseType);
            Assert.Equal((LicenseType)5, data.LicenseType);
            Assert.Equal(1, calls);
            data.ResetLicenseType();
            Assert.Equal((LicenseType)5, data.LicenseType);
            Assert.Equal(2, calls);
        }
    }
}
