/*
 * Keeps a bounded in-memory queue of recent log entries and hands it to a subclass to write out
 * whenever an entry arrives at an enabled level. Every public overload turns its input into one
 * string, adding exception details where given, and passes it to PushMessage with a fixed level.
 * PushMessage stamps the entry with the thread id and local time, trims the queue to its limit and
 * calls the abstract Flush, all under one lock. Entries below the enabled levels are never flushed
 * on their own, but they stay queued as context for the next enabled entry.
 */
namespace VALSAFEN.Client.Core.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public abstract class BufferedLogger : ILog
    {
        /// <summary>
        /// Each entry holds the level, the text, the managed thread id and the local time it was
        /// pushed, and is shared with Flush while thisLock is held.
        /// </summary>
        private readonly Queue<Tuple<LogLevel, string, int, DateTime>> buffer;
        private readonly int bufferLength;
        private readonly LogLevel logLevel;
        private readonly object thisLock = new object();

        protected BufferedLogger(LogLevel logLevel, int bufferLength)
        {
            this.logLevel = logLevel;
            this.bufferLength = bufferLength;
            // One slot above the limit, because PushMessage enqueues before it drops the oldest
            // entry.
            buffer = new Queue<Tuple<LogLevel, string, int, DateTime>>(bufferLength + 1);
        }

        public bool IsDebugEnabled
        {
            // LogLevel is tested as bit flags, so any mix of levels can be enabled, and
            // PushMessage uses the same test when it decides whether to flush.
            get { return (logLevel & LogLevel.Debug) == LogLevel.Debug; }
        }

        public bool IsInfoEnabled
        {
            get { return (logLevel & LogLevel.Info) == LogLevel.Info; }
        }

        public bool IsWarnEnabled
        {
            get { return (logLevel & LogLevel.Warn) == LogLevel.Warn; }
        }

        public bool IsErrorEnabled
        {
            get { return (logLevel & LogLevel.Error) == LogLevel.Error; }
        }

        public bool IsFatalEnabled
        {
            get { return (logLevel & LogLevel.Fatal) == LogLevel.Fatal; }
        }

        public void Debug<T>(Exception exception, T message)
        {
            // Calls ToString on the message before PushMessage's try block, so a null message
            // throws in the caller.
            var sb = new System.Text.StringBuilder(message.ToString());
            AppendException(exception, sb, false);
            // Resolves to Debug<StringBuilder>, which turns the builder into text through
            // ToString.
            Debug(sb);
        }

        public void Debug(string format, params object[] args)
        {
            Debug<string>(FormatMessage(format, args));
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            var sb = new System.Text.StringBuilder(FormatMessage(format, args));
            AppendException(exception, sb, false);
            Debug(sb);
        }

        public void Debug<T>(T message)
        {
            PushMessage(LogLevel.Debug, message.ToString());
        }

        public void Info<T>(Exception exception, T message)
        {
            var sb = new System.Text.StringBuilder(message.ToString());
            AppendException(exception, sb, false);
            Info(sb);
        }

        public void Info(string format, params object[] args)
        {
            Info<string>(FormatMessage(format, args));
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            var sb = new System.Text.StringBuilder(FormatMessage(format, args));
            AppendException(exception, sb, false);
            Info(sb);
        }

        public void Info<T>(T message)
        {
            PushMessage(LogLevel.Info, message.ToString());
        }

        public void Warn<T>(Exception exception, T message)
        {
            var sb = new System.Text.StringBuilder(message.ToString());
            AppendException(exception, sb, false);
            Warn(sb);
        }

        public void Warn(string format, params object[] args)
        {
            Warn<string>(FormatMessage(format, args));
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            var sb = new System.Text.StringBuilder(FormatMessage(format, args));
            AppendException(exception, sb, false);
            Warn(sb);
        }

        public void Warn<T>(T message)
        {
            PushMessage(LogLevel.Warn, message.ToString());
        }

        public void Error<T>(Exception exception, T message)
        {
            var sb = new System.Text.StringBuilder(message.ToString());
            AppendException(exception, sb, false);
            Error(sb);
        }

        public void Error(string format, params object[] args)
        {
            Error<string>(FormatMessage(format, args));
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            var sb = new System.Text.StringBuilder(FormatMessage(format, args));
            AppendException(exception, sb, false);
            Error(sb);
        }

        public void Error<T>(T message)
        {
            PushMessage(LogLevel.Error, message.ToString());
        }

        public void Fatal<T>(Exception exception, T message)
        {
            var sb = new System.Text.StringBuilder(message.ToString());
            AppendException(exception, sb, false);
            Fatal(sb);
        }

        public void Fatal(string format, params object[] args)
        {
            Fatal<string>(FormatMessage(format, args));
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            var sb = new System.Text.StringBuilder(FormatMessage(format, args));
            AppendException(exception, sb, true);
            Fatal(sb);
        }

        public void Fatal<T>(T message)
        {
            PushMessage(LogLevel.Fatal, message.ToString());
        }

        /// <summary>
        /// Called with the live queue while the base lock is held, and entries stay queued for the
        /// next call unless the override dequeues them.
        /// </summary>
        protected abstract void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> messages);

        private static string FormatMessage(string message, object[] args)
        {
            try
            {
                // A malformed format string, or one that refers to a missing argument, falls back
                // to the raw text and is not thrown to the caller.
                return string.Format(message, args);
            }
            catch (FormatException)
            {
                return message;
            }
        }

        private void PushMessage(LogLevel level, string message)
        {
            try
            {
                var logMessage = Tuple.Create(level, message, System.Threading.Thread.CurrentThread.ManagedThreadId, System.DateTime.Now);
                // The queue is shared by every thread that logs, so enqueueing, trimming and
                // flushing must happen as one step.
                lock (thisLock)
                {
                    buffer.Enqueue(logMessage);
                    // With bufferLength 20 and only Error enabled, 25 Debug calls leave the last
                    // 20, and a following Error leaves 19 Debug entries plus the Error for Flush
                    // to receive.
                    if (buffer.Count > bufferLength) buffer.Dequeue();

                    if ((logLevel & level) == level) Flush(buffer);
                }
            }
            catch (Exception)
            {
            }
        }

        private void AppendException(Exception exception, System.Text.StringBuilder sb, bool appendStackTrace)
        {
            while (exception != null)
            {
                // Walks down the InnerException chain, writing each exception's type, message and
                // stack trace, with a separator line between links.
                sb.AppendFormat("{0}Exception: {1}{0}Message: {2}{0}StackTrace: {3}", Environment.NewLine, exception.GetType().FullName,
                    exception.Message, exception.StackTrace);
                exception = exception.InnerException;
                if (exception != null) sb.AppendFormat("{0}========================================", Environment.NewLine);
            }

            // Only Fatal with a format string passes true, which adds the stack of the logging
            // call itself.
            if (appendStackTrace)
            {
                sb.AppendFormat("{0}Call Stack:", Environment.NewLine);
                sb.AppendLine(Environment.StackTrace);
            }
        }
    }
}
