/*
 * Base for loggers that keep the latest entries in a bounded in-memory queue and hand the queue to
 * the subclass's Flush. Every public overload builds the message text, formatting arguments and
 * appending exception chains, and then calls Append. Append records the level, text, thread id and
 * time under a lock. Flush runs only when the entry's level is enabled. Entries at disabled levels
 * therefore stay queued and, when the subclass drains the queue as FileLogger does, are written as
 * context before the next enabled entry. Levels are tested as bit flags, so one LogLvlContract
 * value may enable several levels.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Logging
{
    internal abstract class BufferedLogger : ILog
    {
        #region Private Readonly Variables

        /// <summary>
        /// Each entry holds the level, the message text, the managed thread id and the local time
        /// when it was logged.
        /// </summary>
        private readonly Queue<Tuple<LogLvlContract, string, int, DateTime>> _buffer;
        private readonly int _bufferLength;
        private readonly LogLvlContract _logLevel;
        private readonly object _sync = new object();

        #endregion

        protected BufferedLogger(LogLvlContract logLevel, int bufferLength)
        {
            _logLevel = logLevel;
            _bufferLength = bufferLength;
            // The capacity is one above the limit because Append enqueues before it trims.
            _buffer = new Queue<Tuple<LogLvlContract, string, int, DateTime>>(bufferLength + 1);
        }

        #region Public Properties

        /// <summary>
        /// A level is enabled when all of its bits are set in the configured level.
        /// </summary>
        public bool IsDebugEnabled => (_logLevel & LogLvlContract.Debug) == LogLvlContract.Debug;
        public bool IsInfoEnabled => (_logLevel & LogLvlContract.Info) == LogLvlContract.Info;
        public bool IsWarnEnabled => (_logLevel & LogLvlContract.Warn) == LogLvlContract.Warn;
        public bool IsErrorEnabled => (_logLevel & LogLvlContract.Error) == LogLvlContract.Error;
        public bool IsFatalEnabled => (_logLevel & LogLvlContract.Fatal) == LogLvlContract.Fatal;

        #endregion

        #region Protected Methods

        protected abstract void Flush(Queue<Tuple<LogLvlContract, string, int, DateTime>> messages);

        #endregion

        #region Public Methods

        public void Debug<T>(Exception exception, T message)
        {
            // Passing the StringBuilder to Debug binds to Debug<T>, which stores its ToString
            // text; the same holds for the other levels.
            var builder = new System.Text.StringBuilder(message.ToString());
            BuildException(exception, builder);
            Debug(builder);
        }

        public void Debug(string format, params object[] args)
        {
            // The explicit type argument is required: a plain Debug(string) call would bind to
            // this same non-generic method and recurse. The same applies to the Info, Warn, Error
            // and Fatal format overloads.
            Debug<string>(FormatMessage(format, args));
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            var builder = new System.Text.StringBuilder(FormatMessage(format, args));
            BuildException(exception, builder);
            Debug(builder);
        }

        public void Debug<T>(T message)
        {
            Append(LogLvlContract.Debug, message.ToString());
        }

        public void Info<T>(Exception exception, T message)
        {
            var builder = new System.Text.StringBuilder(message.ToString());
            BuildException(exception, builder);
            Info(builder);
        }

        public void Info(string format, params object[] args)
        {
            Info<string>(FormatMessage(format, args));
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            var builder = new System.Text.StringBuilder(FormatMessage(format, args));
            BuildException(exception, builder);
            Info(builder);
        }

        public void Info<T>(T message)
        {
            Append(LogLvlContract.Info, message.ToString());
        }

        public void Warn<T>(Exception exception, T message)
        {
            var builder = new System.Text.StringBuilder(message.ToString());
            BuildException(exception, builder);
            Warn(builder);
        }

        public void Warn(string format, params object[] args)
        {
            Warn<string>(FormatMessage(format, args));
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            var builder = new System.Text.StringBuilder(FormatMessage(format, args));
            BuildException(exception, builder);
            Warn(builder);
        }

        public void Warn<T>(T message)
        {
            Append(LogLvlContract.Warn, message.ToString());
        }

        public void Error<T>(Exception exception, T message)
        {
            var builder = new System.Text.StringBuilder(message.ToString());
            BuildException(exception, builder);
            Error(builder);
        }

        public void Error(string format, params object[] args)
        {
            Error<string>(FormatMessage(format, args));
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            var builder = new System.Text.StringBuilder(FormatMessage(format, args));
            BuildException(exception, builder);
            Error(builder);
        }

        public void Error<T>(T message)
        {
            Append(LogLvlContract.Error, message.ToString());
        }

        public void Fatal<T>(Exception exception, T message)
        {
            var builder = new System.Text.StringBuilder(message.ToString());
            BuildException(exception, builder);
            Fatal(builder);
        }

        public void Fatal(string format, params object[] args)
        {
            Fatal<string>(FormatMessage(format, args));
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            var builder = new System.Text.StringBuilder(FormatMessage(format, args));
            // Only this Fatal overload also appends the current environment stack trace.
            BuildException(exception, builder, true);
            Fatal(builder);
        }

        public void Fatal<T>(T message)
        {
            Append(LogLvlContract.Fatal, message.ToString());
        }

        #endregion

        #region Private Methods

        private static string FormatMessage(string format, object[] args)
        {
            try
            {
                // Bad format text, such as "{1}" with only one argument, throws FormatException
                // here; the raw format is then returned, so logging never fails on formatting.
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                //do nothing
            }
            return format;
        }

        private void Append(LogLvlContract level, string message)
        {
            // Every failure in Append, including one raised by the subclass's Flush, is swallowed
            // so logging never throws to the caller.
            try
            {
                var logMessage = Tuple.Create(level, message, Thread.CurrentThread.ManagedThreadId, DateTime.Now);

                lock (_sync)
                {
                    _buffer.Enqueue(logMessage);

                    // Once the queue exceeds the limit, the oldest entry is dropped. With a limit
                    // of 50, the 51st entry pushes out the first.
                    if (_buffer.Count > _bufferLength)
                    {
                        _buffer.Dequeue();
                    }

                    if ((_logLevel & level) == level)
                    {
                        // Flush runs inside the lock, so no other Append changes the queue while
                        // the subclass reads it.
                        Flush(_buffer);
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        private void BuildException(Exception e, System.Text.StringBuilder builder, bool includeEnvironmentStackTrace = false)
        {
            // Walks from the outermost exception inward, writing the type, message and stack trace
            // of each, with an "INNER EXCEPTION:" line between them.
            while (e != null)
            {
                builder.AppendFormat("{0}[{1}] Message = [{2}]{0}{3}", Environment.NewLine, e.GetType().FullName, e.Message, e.StackTrace);
                e = e.InnerException;
                if (e != null)
                {
                    builder.AppendFormat("INNER EXCEPTION:{0}", Environment.NewLine);
                }
            }

            if (includeEnvironmentStackTrace)
            {
                builder.AppendFormat("{0}ENVIRONMENT STACKTRACE:{0}", Environment.NewLine);
                builder.AppendLine(Environment.StackTrace);
            }
        }

        #endregion
    }
}
