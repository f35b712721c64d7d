using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>
    /// Runs an action again after each failure, with the pauses of the given IMultipliedPause,
    /// until it succeeds or retriesLimit retries have failed too. canRetry (when given) decides for
    /// each failure whether to go on; a set cancel token stops at once. The last failure goes to
    /// onFailed when given (the result is then the default), else it is thrown as it was.
    /// </summary>
    public static class MultipliedRetry
    {
        public static void Retry(string what, IMultipliedPause pause, int retriesLimit, Action action, string uri = null,
            CancellationToken cancel = default, Func<int, Exception, bool> canRetry = null, Action<int, Exception> onFailed = null)
        {
            Retry<object>(what, pause, retriesLimit, () =>
            {
                action();
                return null;
            }, uri, cancel, canRetry, onFailed);
        }

        public static T Retry<T>(string what, IMultipliedPause pause, int retriesLimit, Func<T> func, string uri = null,
            CancellationToken cancel = default, Func<int, Exception, bool> canRetry = null, Action<int, Exception> onFailed = null)
        {
            for (var retry = 0; ; retry++)
            {
                cancel.ThrowIfCancellationRequested();
                try
                {
                    return func();
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    if (cancel.IsCancellationRequested || retry >= retriesLimit || (canRetry != null && !canRetry(retry, e)))
                    {
                        SysLog.Log.Error("{0} failed after {1} attempt(s) [{2}]: {3}", what, retry + 1, uri, e.Message);
                        if (onFailed == null) ExceptionDispatchInfo.Capture(e).Throw();
                        onFailed(retry, e);
                        return default(T);
                    }

                    SysLog.Log.Warn("{0} failed [{1}], retry {2} of {3}: {4}", what, uri, retry + 1, retriesLimit, e.Message);
                }

                pause.WaitNextPeriod();
            }
        }
    }
}
