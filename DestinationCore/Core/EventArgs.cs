/*
 * Event argument types that carry a destination, a configuration or an exception to handlers; the
 * consistency one carries no data.
 */
using System;

namespace Net.Tortevik.Destination.Core
{
    public class DestinationEventArgs : EventArgs
    {
        public DestinationEventArgs(IBackupDestination destination)
        {
            Destination = destination;
        }

        public IBackupDestination Destination { get; private set; }
    }

    public class DestinationConfigurationEventArgs : EventArgs
    {
        public DestinationConfigurationEventArgs(IDestinationConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IDestinationConfiguration Configuration { get; private set; }
    }

    /// <summary>
    /// Holds the exception as it was thrown, of any type, not only a DestinationException.
    /// </summary>
    public class DestinationExceptionEventArgs : EventArgs
    {
        public DestinationExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// The event alone is the signal; there is nothing to read from it.
    /// </summary>
    public class ConsistencyChangedEventArgs : EventArgs
    {
    }
}
