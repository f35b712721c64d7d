/*
 * Writes log entries to one file. The last 20 entries of every level are kept in memory and
 * flushed to disk together whenever an entry at an enabled level arrives, so recent entries at
 * disabled levels appear as context before it. Each public level method formats its message, can
 * append an exception chain, and ends in Log. Log stamps the time and thread id, queues the line
 * and, if the level passes the configured mask, writes the queue under a lock. The file is
 * appended to until it reaches 2 MiB, after which the next flush starts it afresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
    public class FileLoggerOld : ILog
    {
        /// <summary>
        /// Queue cap: when the 21st entry is added the oldest is dropped, so a flush writes at most
        /// 20 entries.
        /// </summary>
        private const int MaxQueueItems = 20;

        private readonly object _syncRoot = new object();
        /// <summary>
        /// Cumulative LogLevel mask; a level is written only when all of its bits are set here.
        /// </summary>
        private readonly LogLevel _outputLevel;
        private readonly string _logFileName;
        /// <summary>
        /// Formatted entries not yet written, shared by all callers of this instance and guarded by
        /// _syncRoot.
        /// </summary>
        private readonly Queue<string> _logEntryQueue;

        public FileLoggerOld(string outputDir, string outputFileName, LogLevel logLevel)
        {
            // Empty strings are rejected as well, with ArgumentNullException.
            if (string.IsNullOrEmpty(outputDir))
            {
                throw new ArgumentNullException("outputDir");
            }

            if (string.IsNullOrEmpty(outputFileName))
            {
                throw new ArgumentNullException("outputFileName");
            }

            _outputLevel = logLevel;
            // Capacity 21 because Log enqueues before trimming, so the count briefly exceeds
            // MaxQueueItems.
            _logEntryQueue = new Queue<string>(MaxQueueItems + 1);

            // Only the directory is created here; the file itself is created by the first flush.
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            _logFileName = Path.Combine(outputDir, outputFileName);
        }

        public bool IsDebugEnabled
        {
            get
            {
                // With cumulative masks, output Info (0xF) & Debug (0x1F) gives 0xF, which is not
                // Debug, so this is false; output Debug or Full gives true.
                return (_outputLevel & LogLevel.Debug) == LogLevel.Debug;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                return (_outputLevel & LogLevel.Info) == LogLevel.Info;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                return (_outputLevel & LogLevel.Warn) == LogLevel.Warn;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                return (_outputLevel & LogLevel.Error) == LogLevel.Error;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                return (_outputLevel & LogLevel.Fatal) == LogLevel.Fatal;
            }
        }

        public void Debug<T>(Exception exception, T message)
        {
            // A null reference message throws here, outside the catch in Log.
            var sb = new StringBuilder(message.ToString());
            AppendExceptionDetails(exception, sb, false);
            // Resolves to Debug<StringBuilder>, which turns the builder back into text.
            Debug(sb);
        }

        public void Debug(string format, params object[] args)
        {
            Debug<string>(FormatString(format, args));
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatString(format, args));
            AppendExceptionDetails(exception, sb, false);
            Debug(sb);
        }

        public void Debug<T>(T message)
        {
            Log(LogLevel.Debug, message.ToString());
        }

        public void Info<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            AppendExceptionDetails(exception, sb, false);
            Info(sb);
        }

        public void Info(string format, params object[] args)
        {
            Info<string>(FormatString(format, args));
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatString(format, args));
            AppendExceptionDetails(exception, sb, false);
            Info(sb);
        }

        public void Info<T>(T message)
        {
            Log(LogLevel.Info, message.ToString());
        }

        public void Warn<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            AppendExceptionDetails(exception, sb, false);
            Warn(sb);
        }

        public void Warn(string format, params object[] args)
        {
            Warn<string>(FormatString(format, args));
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatString(format, args));
            AppendExceptionDetails(exception, sb, false);
            Warn(sb);
        }

        public void Warn<T>(T message)
        {
            Log(LogLevel.Warn, message.ToString());
        }

        public void Error<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            AppendExceptionDetails(exception, sb, false);
            Error(sb);
        }

        public void Error(string format, params object[] args)
        {
            Error<string>(FormatString(format, args));
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatString(format, args));
            AppendExceptionDetails(exception, sb, false);
            Error(sb);
        }

        public void Error<T>(T message)
        {
            Log(LogLevel.Error, message.ToString());
        }

        public void Fatal<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            AppendExceptionDetails(exception, sb, false);
            Fatal(sb);
        }

        public void Fatal(string format, params object[] args)
        {
            Fatal<string>(FormatString(format, args));
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatString(format, args));
            // Only this overload passes true, adding the caller's current stack trace after the
            // exception chain.
            AppendExceptionDetails(exception, sb, true);
            Fatal(sb);
        }

        public void Fatal<T>(T message)
        {
            Log(LogLevel.Fatal, message.ToString());
        }

        private static string FormatString(
            string format, 
            object[] args)
        {
            // Placeholders that don't match args throw FormatException, for example "{1}" with a
            // single argument; the unformatted text is then logged instead.
            try
            {
                return String.Format(format, args);
            }
            catch (FormatException) { }
            return format;
        }

        private void Log(LogLevel level, string message)
        {
            const string LOG_ENTRY_FORMAT = "{0}, tid={1}, {2}: {3}";

            // Produces "<invariant-culture timestamp>, tid=<managed thread id>, <level name>:
            // <message>".
            var log = String.Format(LOG_ENTRY_FORMAT, DateTime.Now.ToString(CultureInfo.InvariantCulture), Thread.CurrentThread.ManagedThreadId, level, message);

            // Any failure inside is caught and discarded, so writing to the file never throws to
            // the caller.
            try
            {
                // Serializes queue changes and file writes across threads using this instance.
                lock (_syncRoot)
                {
                    // Every entry is queued, even at a disabled level, so that a later flush can
                    // write it as context.
                    _logEntryQueue.Enqueue(log);

                    if (_logEntryQueue.Count > MaxQueueItems)
                    {
                        _logEntryQueue.Dequeue();
                    }

                    // For example, output Error (0x3) with level Warn (0x7): 0x3 & 0x7 = 0x3, not
                    // 0x7, so nothing is written and the entry waits in the queue.
                    if ((_outputLevel & level) == level)
                    {
                        var logFileInfo = new FileInfo(_logFileName);
                        // 2 << 20 is 2,097,152 bytes; for a missing file or one at least that
                        // large, append is false and the writer starts the file over.
                        var append = logFileInfo.Exists && logFileInfo.Length < 2 << 20;

                        // If opening fails, nothing has been dequeued yet, so the queued entries
                        // remain for the next flush.
                        using (var sw = new StreamWriter(_logFileName, append, Encoding.Default))
                        {
                            // Drains the whole queue, so each entry is written only once.
                            while (_logEntryQueue.Count > 0)
                            {
                                sw.WriteLine(_logEntryQueue.Dequeue());
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        private void AppendExceptionDetails(Exception exception, StringBuilder stringBuilder, bool includeCurrentStackTrace)
        {
            // Walks the InnerException chain from outermost to innermost, putting each exception
            // on a new line with its full type name, message and stack trace.
            while (exception != null)
            {
                stringBuilder.AppendFormat("{0}{1}: {2}{3}", Environment.NewLine, exception.GetType().FullName, exception.Message, exception.StackTrace);
                exception = exception.InnerException;
                if (exception != null)
                {
                    // The marker goes only between two exceptions, never after the last one.
                    stringBuilder.AppendFormat("{0} -----INNER EXCEPTION-----", Environment.NewLine);
                }
            }
            // Environment.StackTrace captures where the logger was called, not where the exception
            // was thrown.
            if (includeCurrentStackTrace)
            {
                stringBuilder.AppendFormat("{0}INCLUDING CURRENT STACKTRACE:{0}", Environment.NewLine);
                stringBuilder.AppendLine(Environment.StackTrace);
            }
        }
    }
}
