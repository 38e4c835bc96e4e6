/*
 * Defines a destination self-test. Run calls the subclass's DoTest and records either the success
 * text or the full exception message as Result. Failures are rethrown to the caller. In every case
 * Run then deletes the local temporary files the test got through GetTemporaryLocalFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Net.Tortevik.Destination.Utils;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// The destination test: Run does the test and keeps its Result.
    /// </summary>
    public interface IDestinationTest
    {
        string TestTitle { get; }

        string TestSuccessfullyText { get; }

        DestinationTestResult Result { get; }

        void Run();
    }

    /// <summary>
    /// Holds only the text shown for one run, either the success text or the error text.
    /// </summary>
    public class DestinationTestResult
    {
        public DestinationTestResult(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public abstract class DestinationTestBase : IDestinationTest
    {
        /// <summary>
        /// The files handed out during the current run, which Run deletes when it ends.
        /// </summary>
        private readonly List<FileInfo> _temporaryFiles = new List<FileInfo>();

        protected DestinationTestBase(IBackupDestination destination)
        {
            Destination = destination;
        }

        protected IBackupDestination Destination { get; private set; }

        public abstract string TestTitle { get; }

        public abstract string TestSuccessfullyText { get; }

        public DestinationTestResult Result { get; private set; }

        /// <summary>
        /// A failure is kept as the Result and thrown on; the temporary files go either way.
        /// </summary>
        public void Run()
        {
            try
            {
                DoTest();
                Result = new DestinationTestResult(TestSuccessfullyText);
            }
            catch (Exception ex)
            {
                Result = new DestinationTestResult(ExceptionTool.GetFullMessage(ex));
                throw;
            }
            finally
            {
                foreach (var file in _temporaryFiles)
                {
                    file.Delete();
                }
                // Clearing lets the same test object run again without trying to delete the same
                // files a second time.
                _temporaryFiles.Clear();
            }
        }

        protected abstract void DoTest();

        protected FileInfo GetTemporaryLocalFile()
        {
            // Path.GetTempFileName creates an empty file on disk, so it is registered here to be
            // removed after the run.
            var file = new FileInfo(Path.GetTempFileName());
            _temporaryFiles.Add(file);
            return file;
        }
    }
}
