/*
 * Sends a destination's errors, warnings and info lines to NLog, under a logger named after that
 * destination.
 */
using System;
using NLog;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// The destination's log: each entry goes to NLog under the destination's name.
    /// </summary>
    public class DestinationLogger
    {
        private readonly IBackupDestination _destination;

        public DestinationLogger(IBackupDestination destination)
        {
            _destination = destination;
        }

        private Logger Log
        {
            // The logger is looked up from the current Name on every access; for the FTP
            // destination this gives "Destination.FTP".
            get { return LogManager.GetLogger("Destination." + _destination.Name); }
        }

        public void LogError(string message)
        {
            Log.Error(message);
        }

        public void LogWarning(string message)
        {
            Log.Warn(message);
        }

        public void LogWarning(Exception exception)
        {
            // The exception itself goes along so NLog can record its details, with its own message
            // as the text.
            Log.Warn(exception, exception.Message);
        }

        public void LogInfo(string message)
        {
            Log.Info(message);
        }
    }
}
