/*
 * Carries a numeric code and a retry flag with a destination failure, so a caller can tell whether
 * trying again may help.
 */
using System;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// A destination's failure with its code; CanRetry is false where retrying won't mend it.
    /// </summary>
    public class DestinationException : Exception
    {
        public DestinationException(int code, string message, bool canRetry)
            : this(code, message, null, canRetry)
        {
        }

        /// <summary>
        /// With no explicit flag the failure counts as retryable.
        /// </summary>
        public DestinationException(int code, string message, Exception innerException)
            : this(code, message, innerException, true)
        {
        }

        /// <summary>
        /// The code and the flag are fixed here, since their setters are private.
        /// </summary>
        public DestinationException(int code, string message, Exception innerException, bool canRetry)
            : base(message, innerException)
        {
            Code = code;
            CanRetry = canRetry;
        }

        public int Code { get; private set; }

        public bool CanRetry { get; private set; }
    }
}
