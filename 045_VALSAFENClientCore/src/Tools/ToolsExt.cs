using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;

namespace VALSAFEN.Client.Core.Tools
{
    public static class ToolsExt
    {
        /// <summary>
        /// Waits with no timeout until an item arrives. Cancellation throws
        /// OperationCanceledException; a false result comes only once the collection is completed
        /// and empty.
        /// </summary>
        public static bool TryTake<T>(this BlockingCollection<T> collection, out T result, CancellationToken cancel)
        {
            return collection.TryTake(out result, Timeout.Infinite, cancel);
        }

        /// <summary>
        /// Returns early when the token is cancelled, unlike Thread.Sleep.
        /// </summary>
        public static void Sleep(this CancellationToken cancel, TimeSpan period)
        {
            cancel.WaitHandle.WaitOne(period);
        }

        public static void Sleep(this CancellationToken cancel, int milliseconds)
        {
            cancel.WaitHandle.WaitOne(milliseconds);
        }

        /// <summary>
        /// Is <paramref name="timeout"/> overloaded since <paramref name="waitStarted"/>.
        /// </summary>
        public static bool IsElapsed(this TimeSpan timeout, DateTime waitStarted)
        {
            // Uses local wall-clock time. Math.Abs makes a start time in the future count as
            // elapsed as well, e.g. a start 5 s ahead with a 3 s timeout gives true.
            var timeElapsed = DateTime.Now - waitStarted;
            return Math.Abs(timeElapsed.TotalMilliseconds) > timeout.TotalMilliseconds;
        }

        /// <summary>
        /// Registers the cancellation token so that the underlying request can be aborted if the token is cancelled.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="request">The request.</param>
        /// <returns>A <see cref="CancellationTokenRegistration"/> which can be used to unregister the request.</returns>
        public static CancellationTokenRegistration RegisterCancellation(this CancellationToken token, WebRequest request)
        {
            // Dispose the registration once the request completes so the token no longer holds the
            // request.
            return token.Register(request.Abort);
        }
    }
}
