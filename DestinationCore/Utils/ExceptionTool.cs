/*
 * Builds one text from an exception tree. Flatten walks the tree depth first, parent before
 * children, and GetFullMessage joins the messages with newlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Net.Tortevik.Destination.Utils
{
    public static class ExceptionTool
    {
        /// <summary>
        /// The messages of the exception and of all its inner ones, one a line.
        /// </summary>
        public static string GetFullMessage(Exception exception)
        {
            return string.Join(Environment.NewLine, Flatten(exception).Select(x => x.Message));
        }

        private static IEnumerable<Exception> Flatten(Exception exception)
        {
            if (exception == null)
            {
                yield break;
            }
            yield return exception;
            var aggregate = exception as AggregateException;
            // An AggregateException yields all its inner exceptions, and any other exception
            // yields its single InnerException. A null child ends that branch at the check above.
            var inner = aggregate != null ? aggregate.InnerExceptions : (IEnumerable<Exception>)new[] { exception.InnerException };
            foreach (var child in inner.SelectMany(Flatten))
            {
                yield return child;
            }
        }
    }
}
