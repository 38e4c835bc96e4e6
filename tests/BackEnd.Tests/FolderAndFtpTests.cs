/*
 * Runs the core library's Folder and FTP destinations through one shared scenario. Destination
 * builds each one from its catalogue metadata, and TestUploadSearchVerifyDelete then runs the
 * built-in test, uploads three files, searches, verifies sizes and deletes one. The Folder case
 * also expects an emptied path to give a single consistency message. The FTP cases take the
 * server's port, user, password and folder from the environment through Stand.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DestinationsProvider;
using Net.Tortevik.Destination.Core;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The core library's own destinations, made by the catalogue as the program makes them.
    /// </summary>
    public class FolderAndFtpTests
    {
        /// <summary>
        /// Takes a string of Name=value pairs such as "Path=/tmp/x" and sets each one by reflection
        /// on the configuration property of that name. The string is split on spaces and then on
        /// equals signs, so a value is cut at either character. A name with no matching property
        /// leaves GetProperty returning null.
        /// </summary>
        private static IBackupDestination Destination(string key, string values)
        {
            var configuration = Destinations.FindMetaData(key).CreateConfiguration();
            // Every destination built here gets its own test job description, attached before any
            // property is set and before CreateDestination runs.
            configuration.JobDescription = new JobDescription();
            foreach (var value in values.Split(' ').Select(x => x.Split('=')))
            {
                var property = configuration.GetType().GetProperty(value[0]);
                // Convert.ChangeType turns the text into the property's own type, so Port becomes
                // a number while Path and Password stay strings.
                property.SetValue(configuration, Convert.ChangeType(value[1], property.PropertyType));
            }
            return configuration.CreateDestination();
        }

        private static string Ftp(string password)
        {
            return "Server=127.0.0.1 Port=" + Stand.Get("FTP_PORT") + " User=" + Stand.Get("FTP_USER") + " Password=" + password + " Path=backups";
        }

        /// <summary>
        /// The first upload names its target with a backslash and the others with forward slashes.
        /// Every later check uses forward slashes, so passing shows that both separators reach the
        /// same "sets" folder.
        /// </summary>
        private static void TestUploadSearchVerifyDelete(IBackupDestination destination)
        {
            destination.Test.Run();
            Assert.Equal("Test was successful.", destination.Test.Result.Message);
            var local = new FileInfo(Path.Combine(Stand.TempDir(), "full.bak"));
            // One local file is reused: 300 zero bytes for full.bak and notes.txt, then rewritten
            // to 200 bytes for diff.bak. At the end it matches only diff.bak in size.
            File.WriteAllBytes(local.FullName, new byte[300]);
            destination.Files.UploadFile(local, "sets\\full.bak");
            destination.Files.UploadFile(local, "sets/notes.txt");
            File.WriteAllBytes(local.FullName, new byte[200]);
            destination.Files.UploadFile(local, "sets/diff.bak");

            // A root search with no pattern is expected to list "sets" as a folder entry.
            Assert.Equal(FileType.Folder, destination.Files.Search(string.Empty, null).Single(x => x.Name == "sets").Type);
            // The "*.bak" pattern leaves notes.txt out, and the names are sorted so the result
            // order does not matter.
            Assert.Equal(new[] { "diff.bak", "full.bak" }, destination.Files.Search("sets", "*.bak").Select(x => x.Name).OrderBy(x => x));
            Assert.True(destination.Files.IsFolderExists("sets"));
            Assert.False(destination.Files.IsFileExists("sets"));
            string message;
            // The local file is now 200 bytes, so it matches diff.bak and fails against the
            // 300-byte full.bak. The failure message gives the remote size first and the local
            // size second.
            Assert.True(destination.Files.VerifyFile(local, "sets/diff.bak", out message));
            Assert.False(destination.Files.VerifyFile(local, "sets/full.bak", out message));
            Assert.Equal("Size of the remote file (300) didn't equal to the local file (200).", message);

            // Deleting one file is expected to leave its neighbour in the same folder in place.
            destination.Files.DeleteFile("sets/full.bak");
            Assert.False(destination.Files.IsFileExists("sets/full.bak"));
            Assert.True(destination.Files.IsFileExists("sets/diff.bak"));
        }

        [Fact]
        public void Folder_TestUploadIntoASubfolderSearchVerifyDelete_AndAnEmptyPathIsInconsistent()
        {
            // TempDir makes a fresh directory, but "backups" inside it is not created here, so the
            // first upload has to create it together with "sets".
            var folder = Path.Combine(Stand.TempDir(), "backups");
            var destination = Destination("Folder", "Path=" + folder);
            TestUploadSearchVerifyDelete(destination);
            // Checks on disk that the remote name "sets/diff.bak" ends up under the configured
            // path.
            Assert.True(File.Exists(Path.Combine(folder, "sets", "diff.bak")));

            ((Net.Tortevik.Destination.Folder.FolderDestinationConfiguration)destination.Configuration).Path = string.Empty;
            // With the path emptied on the live configuration, one check is expected to give
            // exactly one message, with code "path".
            destination.Consistency.CheckConsistency();
            Assert.Equal("path", destination.Consistency.Messages.Single().Code);
        }

        [Fact]
        public void Ftp_TestUploadIntoASubfolderSearchVerifyDelete()
        {
            var destination = Destination("FTP", Ftp(Stand.Get("FTP_PASSWORD")));
            TestUploadSearchVerifyDelete(destination);
            // FTP_DIR is the server's local folder behind its FTP root, which lets the upload be
            // found on disk.
            Assert.True(File.Exists(Path.Combine(Stand.Get("FTP_DIR"), "backups", "sets", "diff.bak")));
        }

        [Fact]
        public void Ftp_ARefusedLoginIsTheDestinationsErrorWithTheServersReply_TheNextTestLogsInAnew_NoServerIsTheConnectionsError()
        {
            // With a wrong password, the exception is expected to carry the server's reply code
            // 530, and the result message to begin with the reply text.
            var destination = Destination("FTP", Ftp("wrong"));
            var ex = Assert.Throws<DestinationException>(() => destination.Test.Run());
            Assert.Equal(530, ex.Code);
            Assert.StartsWith("530 Login incorrect", destination.Test.Result.Message);

            ((Net.Tortevik.Destination.FTP.FtpDestinationConfiguration)destination.Configuration).Password = Stand.Get("FTP_PASSWORD");
            // The same configuration, once given the right password, is expected to pass a second
            // run with no exception.
            destination.Test.Run();

            // Port 0 lets the system pick a free port. Stopping the listener at once leaves a port
            // that nothing listens on, so the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Only the port in the property string is swapped. Unlike the refused login, which
            // carried a reply code, this failure is expected to wrap the WebException from the
            // failed connection.
            var noServer = Destination("FTP", Ftp("wrong").Replace("Port=" + Stand.Get("FTP_PORT"), "Port=" + closedPort));
            Assert.IsType<WebException>(Assert.Throws<DestinationException>(() => noServer.Test.Run()).InnerException);
        }
    }
}
