/*
 * Wraps caller-supplied delegates with tracing. When executeWithTrace is set, Execute writes Enter
 * and Leave messages around the call. On failure it traces the exception as a warning prefixed
 * with class and method name, then rethrows it. ExecuteWithRetry skips Enter/Leave tracing and
 * instead reruns a failing delegate, tracing each failed attempt and pausing sleepTime
 * milliseconds between tries. All methods pass the same lastException field by reference to
 * TraceException, so its value carries over from one call to the next.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Jalderia.Base.Tracing;

namespace Jalderia.Common.Tracing
{
    /// <summary>
    /// EnterLeave tracer with Exception handling.
    /// </summary>
    public class EnterLeaveTracerSlim
    {
        private readonly TraceSource TraceSource;

        private readonly bool executeWithTrace;

        private readonly string TraceClassName;

        private string lastException = "";

        private readonly int sleepTime;

        /// <summary>
        /// Only traceSource is checked; sleepTime is the pause in milliseconds used by the retry
        /// methods and blocks the calling thread.
        /// </summary>
        public EnterLeaveTracerSlim(TraceSource traceSource, string traceClassName, bool executeWithTrace = true, int sleepTime = 500)
        {
            if (traceSource == null)
            {
                throw new ArgumentNullException("traceSource", "Trace source is not specified");
            }

            TraceSource = traceSource;
            TraceClassName = traceClassName;
            this.executeWithTrace = executeWithTrace;
            this.sleepTime = sleepTime;
        }

        /// <summary>
        /// Вызов внешнего метода
        /// </summary>
        public T Execute<T>(string methodName, Func<T> action)
        {
            try
            {
                if (this.executeWithTrace)
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "Enter [{0}.{1}]", TraceClassName, methodName);
                }

                var retVal = action();

                return retVal;
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace; the finally block still writes
                // Leave after this warning.
                TraceSource.TraceException(TraceEventType.Warning, ex, ref lastException, string.Format("{0}.{1}: ", TraceClassName, methodName));

                throw;
            }
            finally
            {
                if (this.executeWithTrace)
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "Leave [{0}.{1}]", TraceClassName, methodName);
                }
            }
        }

        /// <summary>
        /// Вызов внешнего метода
        /// </summary>
        public void Execute(string methodName, Action action)
        {
            try
            {
                if (this.executeWithTrace)
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "Enter [{0}.{1}]", TraceClassName, methodName);
                }

                action();
            }
            catch (Exception ex)
            {
                TraceSource.TraceException(TraceEventType.Warning, ex, ref lastException, string.Format("{0}.{1}: ", TraceClassName, methodName));

                throw;
            }
            finally
            {
                if (this.executeWithTrace)
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "Leave [{0}.{1}]", TraceClassName, methodName);
                }
            }
        }

        public T ExecuteWithRetry<T>(string methodName, Func<T> action, int retryAttempts, Func<Exception, bool> exceptionCheckForRetry)
        {
            // Runs at most retryAttempts times: with 3 attempts and the default 500 ms, failures
            // on tries 1 and 2 are traced and each is followed by a pause, and a failure on try 3
            // is rethrown, about one second of waiting in all.
            for (var i = 0; i < retryAttempts; i++)
            {
                try
                {
                    return action();
                }
                catch (Exception ex)
                {
                    // Rethrows without tracing when this was the last attempt or the predicate
                    // rejects the exception; a null predicate retries every exception type.
                    if (i >= retryAttempts - 1 || (exceptionCheckForRetry != null && !exceptionCheckForRetry(ex)))
                    {
                        throw;
                    }

                    TraceSource.TraceException(TraceEventType.Warning, ex, ref lastException, "Retry {0} attempt {1}", methodName, i + 1);

                    Thread.Sleep(sleepTime);
                }
            }

            // Reached only when retryAttempts is zero or less, in which case action never runs and
            // default(T) is returned.
            return default(T);
        }

        public void ExecuteWithRetry(string methodName, Action action, int retryAttempts, Func<Exception, bool> exceptionCheckForRetry)
        {
            for (var i = 0; i < retryAttempts; i++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex)
                {
                    // Same retry rule as the generic overload; with retryAttempts zero or less,
                    // action never runs and the method returns without error.
                    if (i >= retryAttempts - 1 || (exceptionCheckForRetry != null && !exceptionCheckForRetry(ex)))
                    {
                        throw;
                    }

                    TraceSource.TraceException(TraceEventType.Warning, ex, ref lastException, "Retry {0} attempt {1}", methodName, i + 1);

                    Thread.Sleep(sleepTime);
                }
            }
        }
    }
}
