/*
 * Tests a folder destination by writing a temporary file holding the current time, uploading it
 * into the folder and deleting it again by name.
 */
using System;
using System.Globalization;
using System.IO;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// Folder test: writes a small temporary file into the folder, then deletes it.
    /// </summary>
    public sealed class FolderDestinationTest : DestinationTestBase
    {
        public FolderDestinationTest(IBackupDestination destination)
            : base(destination)
        {
        }

        public override string TestTitle
        {
            get { return "Testing the folder"; }
        }

        public override string TestSuccessfullyText
        {
            get { return "Test was successful."; }
        }

        protected override void DoTest()
        {
            try
            {
                var tempFile = GetTemporaryLocalFile();
                File.WriteAllText(tempFile.FullName, DateTime.Now.ToString(CultureInfo.InvariantCulture));
                Destination.Files.UploadFile(tempFile);
                Destination.Files.DeleteFile(tempFile.Name);
            }
            catch (Exception ex)
            {
                // Every failure, including a DestinationException from the file operations, comes
                // out as DestinationException 1000 with the original exception as its inner
                // exception.
                throw new DestinationException(1000, "Folder destination error.", ex);
            }
        }
    }
}
