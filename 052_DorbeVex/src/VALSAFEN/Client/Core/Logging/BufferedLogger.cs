/*
 * Keeps a bounded, lock-guarded queue of the most recent entries of every level and hands it to a
 * subclass's Flush whenever an entry of an enabled level arrives. Every public logging overload
 * reduces its input to a string, formatting args and appending exception chains, and ends in
 * SetLogMessage. SetLogMessage stamps the thread id and local time, enqueues the entry, drops the
 * oldest entry past the buffer size, then decides on flushing. Because disabled levels are still
 * queued, a flush also carries the lower-level entries logged just before it, up to the buffer
 * size. Flush runs inside the lock, so only one flush happens at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;

using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.Client.Core.Logging
{
    public abstract class BufferedLogger : ILog
    {
        /// <summary>
        /// Each entry is (level, message, managed thread id, local timestamp taken when the entry
        /// was logged).
        /// </summary>
        private readonly Queue<Tuple<LogLevel, string, int, DateTime>> _queue;
        /// <summary>
        /// Upper bound on queued entries; the queue is trimmed back to this after every enqueue.
        /// </summary>
        private readonly int _bufferSize;
        private readonly LogLevel _logLevel;
        /// <summary>
        /// Guards the queue and the Flush call; every access to _queue in this class happens while
        /// holding it.
        /// </summary>
        private readonly object _fflushInProgress = new object();


        protected BufferedLogger(LogLevel logLevel, int bufferSize)
        {
            _logLevel = logLevel;
            _bufferSize = bufferSize;
            // One slot more than the buffer size, since the queue briefly holds bufferSize + 1
            // entries before the oldest is dropped.
            _queue = new Queue<Tuple<LogLevel, string, int, DateTime>>(bufferSize + 1);
        }


        #region ILog Members

        public bool IsDebugEnabled
        {
            get
            {
                // Levels are cumulative masks, so Debug (31) is enabled only when the configured
                // level is Debug or Full; SetLogMessage uses the same test, so these properties
                // agree with what gets flushed.
                return ((_logLevel & LogLevel.Debug) == LogLevel.Debug);
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                return ((_logLevel & LogLevel.Info) == LogLevel.Info);
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                // Configured Info (15) gives 7 & 15 == 7, true; configured Error (3) gives 7 & 3
                // == 3, false.
                return ((_logLevel & LogLevel.Warn) == LogLevel.Warn);
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                return ((_logLevel & LogLevel.Error) == LogLevel.Error);
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                return ((_logLevel & LogLevel.Fatal) == LogLevel.Fatal);
            }
        }

        #endregion

        #region Debug Methods

        public void Debug<T>(Exception exception, T message)
        {
            // The message must not be null: ToString is called here, outside SetLogMessage's
            // catch-all, so a null message throws to the caller.
            var sb = new StringBuilder(message.ToString());
            // Only the Fatal format overload asks for the current stack trace; every other
            // exception overload passes false.
            WriteExceptionDetails(exception, sb, false);

            // Goes through Debug<StringBuilder>, which turns the built text into the entry via
            // ToString.
            Debug(sb);
        }

        public void Debug(string format, params object[] args)
        {
            // The explicit type argument sends the already formatted text to the generic overload.
            // Without it the non-generic format overload would be the better match, so this method
            // would call itself again and braces in the text would be formatted a second time.
            Debug<string>(SafeFormat(format, args));
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(SafeFormat(format, args));
            WriteExceptionDetails(exception, sb, false);

            Debug(sb);
        }

        public void Debug<T>(T message)
        {
            SetLogMessage(LogLevel.Debug, message.ToString());
        }

        #endregion

        #region Info Methods

        public void Info<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            WriteExceptionDetails(exception, sb, false);

            Info(sb);
        }

        public void Info(string format, params object[] args)
        {
            Info<string>(SafeFormat(format, args));
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(SafeFormat(format, args));
            WriteExceptionDetails(exception, sb, false);

            Info(sb);
        }

        public void Info<T>(T message)
        {
            SetLogMessage(LogLevel.Info, message.ToString());
        }

        #endregion



        #region Warn Methods

        public void Warn<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            WriteExceptionDetails(exception, sb, false);

            Warn(sb);
        }

        public void Warn(string format, params object[] args)
        {
            Warn<string>(SafeFormat(format, args));
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(SafeFormat(format, args));
            WriteExceptionDetails(exception, sb, false);

            Warn(sb);
        }

        public void Warn<T>(T message)
        {
            SetLogMessage(LogLevel.Warn, message.ToString());
        }

        #endregion

        #region Error Methods

        public void Error<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            WriteExceptionDetails(exception, sb, false);

            Error(sb);
        }

        public void Error(string format, params object[] args)
        {
            Error<string>(SafeFormat(format, args));
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(SafeFormat(format, args));
            WriteExceptionDetails(exception, sb, false);

            Error(sb);
        }

        public void Error<T>(T message)
        {
            SetLogMessage(LogLevel.Error, message.ToString());
        }

        #endregion

        #region Fatal Methods

        public void Fatal<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            WriteExceptionDetails(exception, sb, false);

            Fatal(sb);
        }

        public void Fatal(string format, params object[] args)
        {
            Fatal<string>(SafeFormat(format, args));
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(SafeFormat(format, args));
            // The only call passing true, so fatal format messages also carry the call stack of
            // the logging call itself.
            WriteExceptionDetails(exception, sb, true);

            Fatal(sb);
        }

        public void Fatal<T>(T message)
        {
            SetLogMessage(LogLevel.Fatal, message.ToString());
        }

        #endregion

        #region Private Methods

        private static string SafeFormat(string message, params object[] args)
        {
            try
            {
                // A template whose braces don't match its args, e.g. "{1}" with one argument, is
                // logged unformatted instead of throwing.
                return string.Format(message, args);
            }
            catch (System.FormatException)
            {
                return message;
            }
        }

        private void SetLogMessage(LogLevel logLevel, string logMessage)
        {
            // Any failure, including one thrown by Flush, is swallowed below, so logging through
            // here never throws to the caller; the entry may then be lost.
            try
            {
                // Thread id and time are taken before waiting for the lock, so they record when
                // the caller logged, not when the entry was queued.
                var item = Tuple.Create(logLevel, logMessage, System.Threading.Thread.CurrentThread.ManagedThreadId, DateTime.Now);

                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(_fflushInProgress, ref lockTaken);
                    _queue.Enqueue(item);

                    // Keeps Count at most _bufferSize: with size 50, the 51st entry pushes out the
                    // first.
                    if (_queue.Count > _bufferSize)
                    {
                        _queue.Dequeue();
                    }

                    // Mask test on cumulative levels: configured Warn (7) flushes Error (3 & 7 ==
                    // 3) but not Info (15 & 7 == 7, not 15). An entry that doesn't flush stays
                    // queued for the next flush unless it is trimmed first.
                    if ((_logLevel & logLevel) == logLevel)
                    {
                        // The live queue is passed; entries the subclass doesn't dequeue stay
                        // queued and are handed over again on the next flush.
                        Flush(_queue);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(_fflushInProgress);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void WriteExceptionDetails(Exception exception, StringBuilder stringBuilder, bool writeStackTrace)
        {
            // Walks the InnerException chain outermost first, writing the type's full name, the
            // message and that exception's stack trace for each, with a marker line between
            // levels; a null exception writes nothing.
            while (exception != null)
            {
                stringBuilder.AppendFormat(
                        "{0}{1}: {2}{0}{3}{0}",
                        Environment.NewLine,
                        exception.GetType().FullName,
                        exception.Message,
                        exception.StackTrace
                    );

                exception = exception.InnerException;

                if (exception != null)
                {
                    stringBuilder.AppendFormat("{0}-- INNER EXCEPTION --", Environment.NewLine);
                }
            }

            if (writeStackTrace)
            {
                stringBuilder.AppendFormat("{0}-- STACKTRACE --", Environment.NewLine);
                // Environment.StackTrace is the call stack at logging time, including the logger's
                // own frames, not the exception's.
                stringBuilder.AppendLine(Environment.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Called while holding the queue lock, with the shared queue; implementations decide
        /// whether to drain it.
        /// </summary>
        protected abstract void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> queue);
    }
}
