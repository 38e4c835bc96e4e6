/*
 * Event data wrapping one destination's metadata entry, fixed at construction and read-only to
 * other code.
 */
using System;

namespace DestinationsProvider
{
    public class DestinationMetaEventArgs : EventArgs
    {
        public DestinationMetaEventArgs(DestinationMetaData destinationMeta)
        {
            DestinationMeta = destinationMeta;
        }

        public DestinationMetaData DestinationMeta { get; private set; }
    }
}
