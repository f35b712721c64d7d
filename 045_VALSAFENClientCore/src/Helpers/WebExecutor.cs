using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;

namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>
    /// Runs a web call, repeating it after a failure until it succeeds, the attempts or the time
    /// allowed for failures run out, or Cancel is set. A cancel while a call runs aborts that call
    /// (callers register the abort on Cancel) and leaves as OperationCanceledException.
    /// </summary>
    public class WebExecutor
    {
        /// <summary>
        /// Answer of the callback given to Execute: Continue repeats the call, Break stops and
        /// returns the default result.
        /// </summary>
        public enum ContinueActions
        {
            Continue,
            Break
        }

        public const int DefaultAttemptsLimit = 5;
        public static readonly TimeSpan DefaultFailesTimeLimit = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan DefaultFirstPause = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan MaxPause = TimeSpan.FromMinutes(1);

        private readonly TimeSpan _firstPause;

        public WebExecutor(CancellationToken cancel)
            : this(cancel, DefaultAttemptsLimit, DefaultFailesTimeLimit)
        {
        }

        public WebExecutor(CancellationToken cancel, int attemptsLimit, TimeSpan failesTimeLimit, TimeSpan? firstPause = null)
        {
            Cancel = cancel;
            AttemptsLimit = attemptsLimit;
            FailesTimeLimit = failesTimeLimit;
            _firstPause = firstPause ?? DefaultFirstPause;
        }

        /// <summary>
        /// A plain token becomes an executor with the default limits.
        /// </summary>
        public static implicit operator WebExecutor(CancellationToken cancel)
        {
            return new WebExecutor(cancel);
        }

        public CancellationToken Cancel { get; }
        public int AttemptsLimit { get; }
        public TimeSpan FailesTimeLimit { get; }

        public bool IsCancellationRequested => Cancel.IsCancellationRequested;

        /// <summary>
        /// Calls func until it returns. Without canContinue only connection failures are repeated
        /// and any other exception leaves at once; with it, canContinue decides for every failure.
        /// The pause between attempts doubles each time. When the attempts or the failure time run
        /// out, the last failure is thrown as it was.
        /// </summary>
        public T Execute<T>(string url, IWebProxy proxy, Func<T> func, Func<Exception, ContinueActions> canContinue = null)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            DateTime? firstFailure = null;
            TimeSpan pause = _firstPause;
            for (int attempt = 1; ; attempt++)
            {
                Cancel.ThrowIfCancellationRequested();
                try
                {
                    return func();
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // A cancel aborts the running channel, so its failure means the cancel.
                    Cancel.ThrowIfCancellationRequested();

                    if (canContinue != null)
                    {
                        if (canContinue(ex) == ContinueActions.Break)
                            return default(T);
                    }
                    else if (!IsConnectionFailure(ex))
                    {
                        throw;
                    }

                    DateTime now = DateTime.UtcNow;
                    if (firstFailure == null)
                        firstFailure = now;
                    if (attempt >= AttemptsLimit || now - firstFailure.Value >= FailesTimeLimit)
                        throw;
                }

                if (Cancel.WaitHandle.WaitOne(pause))
                    Cancel.ThrowIfCancellationRequested();
                pause = TimeSpan.FromTicks(Math.Min(pause.Ticks * 2, MaxPause.Ticks));
            }
        }

        /// <summary>
        /// Failures of the connection, not answers of the server: a SOAP fault is an answer.
        /// </summary>
        private static bool IsConnectionFailure(Exception ex)
        {
            if (ex is FaultException)
                return false;
            return ex is CommunicationException
                   || ex is TimeoutException
                   || ex is WebException
                   || ex is SocketException
                   || ex is IOException;
        }
    }
}
