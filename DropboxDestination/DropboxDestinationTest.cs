/*
 * Runs a round trip against the destination. It forces the connection active, writes the current
 * time to a temporary local file, uploads that file and deletes it again. Any failure other than a
 * DestinationException is wrapped as one with code 5000. The connection's earlier active state is
 * restored whether the test passes or throws.
 */
using System;
using System.Globalization;
using System.IO;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Dropbox.Resources;

namespace Net.Tortevik.Destination.Dropbox
{
    /// <summary>
    /// Connection test for Dropbox: uploads a small temporary file, then deletes it.
    /// </summary>
    public sealed class DropboxDestinationTest : DestinationTestBase
    {
        public DropboxDestinationTest(IBackupDestination destination)
            : base(destination)
        {
        }

        public override string TestSuccessfullyText
        {
            get { return LocalStrings.DropboxDestinationTestSuccess; }
        }

        public override string TestTitle
        {
            get { return LocalStrings.DropboxDestinationTestTitle; }
        }

        protected override void DoTest()
        {
            var connection = Destination.Connection;
            var oldActiveState = connection.IsActive;
            try
            {
                connection.IsActive = true;
                var tempFile = GetTemporaryLocalFile();
                File.WriteAllText(tempFile.FullName, DateTime.Now.ToString(CultureInfo.InvariantCulture));
                Destination.Files.UploadFile(tempFile);
                Destination.Files.DeleteFile(tempFile.Name);
            }
            catch (DestinationException)
            {
                // An error that is already a DestinationException is rethrown as it is, so it is
                // not wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                throw new DestinationException(5000, LocalStrings.DropboxExceptionMessage, ex);
            }
            finally
            {
                connection.IsActive = oldActiveState;
            }
        }
    }
}
