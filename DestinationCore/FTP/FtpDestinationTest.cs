/*
 * Checks an FTP destination end to end. DoTest switches the connection on, uploads a temporary
 * file holding the current time, deletes it by name, then puts the connection's active state back.
 * Destination errors pass through unchanged, and any other exception is wrapped as
 * DestinationException 2000.
 */
using System;
using System.Globalization;
using System.IO;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// FTP test: uploads a small temporary file, then deletes it, with the login that the
    /// configuration holds now; what the server refuses passes on as the destination's error.
    /// </summary>
    public sealed class FtpDestinationTest : DestinationTestBase
    {
        public FtpDestinationTest(IBackupDestination destination)
            : base(destination)
        {
        }

        public override string TestTitle
        {
            get { return "Testing the FTP server"; }
        }

        public override string TestSuccessfullyText
        {
            get { return "Test was successful."; }
        }

        protected override void DoTest()
        {
            var connection = Destination.Connection;
            // Saved so the finally block can restore the caller's state whether the test succeeds
            // or fails.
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
                // An exception that is already a destination error is rethrown as is, so it keeps
                // its own code instead of becoming 2000.
                throw;
            }
            catch (Exception ex)
            {
                throw new DestinationException(2000, "FTP destination error.", ex);
            }
            finally
            {
                connection.IsActive = oldActiveState;
            }
        }
    }
}
