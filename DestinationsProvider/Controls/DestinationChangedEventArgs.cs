/*
 * Carries the backup destination in effect before a change and the one replacing it; both are
 * fixed by the constructor and read-only to other code.
 */
using System;
using Net.Tortevik.Destination.Core;

namespace DestinationsProvider.Controls
{
    public class DestinationChangedEventArgs : EventArgs
    {
        public DestinationChangedEventArgs(IBackupDestination oldDestination, IBackupDestination newDestination)
        {
            OldDestination = oldDestination;
            NewDestination = newDestination;
        }

        public IBackupDestination OldDestination { get; private set; }
        public IBackupDestination NewDestination { get; private set; }
    }
}
