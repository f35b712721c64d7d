/*
 * Writes formatted log lines to one file and guards both the file and an in-memory buffer with a
 * single lock. Every level-specific overload ends in WriteMsg, sometimes after LogException has
 * appended an exception chain to the text. WriteMsg stamps each line and queues it in a buffer
 * that keeps the newest 20 lines. Only when the line's level is enabled does it open the file and
 * drain the whole buffer into it, so suppressed lines appear as context just before the next
 * enabled one. The file is appended to until it reaches 2 MiB and is then rewritten from empty.
 */
using Operations.Logger;

namespace VALSAFEN.SharedContext.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;

    public class FileLoggerOld : ILog
    {
        private readonly LogLevel _logLevel; // log level allowed for this log
        private readonly string _outputFile; // full file path 
        private readonly object _syncRoot = new object(); // threads sync root object
        /// <summary>
        /// Holds the lines waiting between writes; lines below the configured level stay here until
        /// the next enabled line flushes them, and older ones fall out after 20.
        /// </summary>
        private readonly Queue<string> _tailLog; // ring buffer of last 20 log entries

        public FileLoggerOld(string outputDir, string outputFileName, LogLevel logLevel)
        {
            if (String.IsNullOrEmpty(outputDir))
            {
                throw new ArgumentNullException("outputDir");
            }

            if (String.IsNullOrEmpty(outputFileName))
            {
                throw new ArgumentNullException("outputFile");
            }

            this._logLevel = logLevel;
            // Capacity is 21 because WriteMsg enqueues before trimming, so the count briefly
            // reaches 21.
            this._tailLog = new Queue<string>(21);

            // Only the directory is created here; the file itself is created by the first enabled
            // write.
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            this._outputFile = Path.Combine(outputDir, outputFileName);
        }

        #region ILog Members

        public bool IsDebugEnabled
        {
            // Levels are cumulative bit sets, so this passes only when the configured level
            // contains every bit of Debug; with Warn (7) configured, 7 & 31 = 7, not 31, so debug
            // is off while Error (3) is on.
            get { return (_logLevel & LogLevel.Debug) == LogLevel.Debug; }
        }

        public bool IsInfoEnabled
        {
            get { return (_logLevel & LogLevel.Info) == LogLevel.Info; }
        }

        public bool IsWarnEnabled
        {
            get { return (_logLevel & LogLevel.Warn) == LogLevel.Warn; }
        }

        public bool IsErrorEnabled
        {
            get { return (_logLevel & LogLevel.Error) == LogLevel.Error; }
        }

        public bool IsFatalEnabled
        {
            get { return (_logLevel & LogLevel.Fatal) == LogLevel.Fatal; }
        }

        public void Debug<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            LogException(exception, sb);
            Debug(sb);
        }

        public void Debug(string format, params object[] args)
        {
            // The explicit type argument selects the generic single-message overload; without it a
            // lone string would bind back to this format overload and recurse.
            Debug<string>(FormatMsg(format, args));
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatMsg(format, args));
            LogException(exception, sb);
            // The StringBuilder goes to the generic overload, which renders it with ToString.
            Debug(sb);
        }

        public void Debug<T>(T message)
        {
            WriteMsg(LogLevel.Debug, message.ToString());
        }

        public void Info<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            LogException(exception, sb);
            Info(sb);
        }

        public void Info(string format, params object[] args)
        {
            Info<string>(FormatMsg(format, args));
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatMsg(format, args));
            LogException(exception, sb);
            Info(sb);
        }

        public void Info<T>(T message)
        {
            WriteMsg(LogLevel.Info, message.ToString());
        }

        public void Warn<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            LogException(exception, sb);
            Warn(sb);
        }

        public void Warn(string format, params object[] args)
        {
            Warn<string>(FormatMsg(format, args));
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatMsg(format, args));
            LogException(exception, sb);
            Warn(sb);
        }

        public void Warn<T>(T message)
        {
            WriteMsg(LogLevel.Warn, message.ToString());
        }

        public void Error<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            LogException(exception, sb);
            Error(sb);
        }

        public void Error(string format, params object[] args)
        {
            Error<string>(FormatMsg(format, args));
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatMsg(format, args));
            LogException(exception, sb);
            Error(sb);
        }

        public void Error<T>(T message)
        {
            WriteMsg(LogLevel.Error, message.ToString());
        }

        public void Fatal<T>(Exception exception, T message)
        {
            var sb = new StringBuilder(message.ToString());
            LogException(exception, sb);
            Fatal(sb);
        }

        public void Fatal(string format, params object[] args)
        {
            Fatal<string>(FormatMsg(format, args));
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            var sb = new StringBuilder(FormatMsg(format, args));
            // Only this overload asks LogException to append the current call stack as well.
            LogException(exception, sb, true);
            Fatal(sb);
        }

        public void Fatal<T>(T message)
        {
            WriteMsg(LogLevel.Fatal, message.ToString());
        }

        /// <summary>
        /// Returns the format string unchanged when its placeholders don't match the arguments;
        /// only FormatException is caught, so other exceptions from string.Format reach the caller.
        /// </summary>
        private static string FormatMsg(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
            }

            return format;
        }

        private void WriteMsg(LogLevel logLevel, string message)
		{
			// Built outside the lock, with the thread id and level name so lines from interleaved
			// callers can be told apart.
			string msg = string.Format(@"[{0}] ({1}) [{2}] - {3}", 
                DateTime.Now.ToString(CultureInfo.InvariantCulture),
				Thread.CurrentThread.ManagedThreadId,
				logLevel, 
                message);

            // Errors from buffering or file I/O are discarded here, so a logging call does not
            // throw to its caller.
            try
            {
                lock (_syncRoot)
                {
                    // lav en ring tail log
                    _tailLog.Enqueue(msg);
                    // Dropping the oldest entry keeps the newest 20 lines, including the one just
                    // added.
                    if (_tailLog.Count > 20) 
                    {
                        _tailLog.Dequeue();
                    }

                    // Tests the passed level's full bit set: with Info (15) configured, a Warn (7)
                    // line is written, while a Debug (31) line only stays buffered.
                    if ((_logLevel & logLevel) == logLevel)
                	{
			            var fi = new FileInfo(_outputFile);
                        // 1 << 21 is 2,097,152 bytes; below that the file is appended to,
                        // otherwise the file is created or overwritten and its earlier content is
                        // lost.
                        var append = fi.Exists && fi.Length < 1 << 21;
                        using (var sw = new StreamWriter(_outputFile, append, Encoding.Default))
                        {
	                        // Draining empties the buffer, so each buffered line is written at
	                        // most once.
	                        while (_tailLog.Count > 0) 
	                        {
	                            sw.WriteLine(_tailLog.Dequeue());
	                        }
                        }
                	}
                }
            }
            catch (Exception)
            {
            }
		}

        /// <summary>
        /// Appends each exception in the InnerException chain, outermost first, as type name,
        /// message and stack trace, with a marker line between links; a null exception adds nothing
        /// here.
        /// </summary>
        private void LogException(Exception exception, StringBuilder sb, bool processErrors = false)
        {
            while (exception != null)
            {
                sb.AppendFormat("{0}{1}{0}Message: {2}{0}{3}", Environment.NewLine, exception.GetType().FullName,
                                exception.Message, exception.StackTrace);
                exception = exception.InnerException;
                if (exception != null)
                {
                    sb.AppendFormat("{0}---- BEGIN INNER EXCEPTION ----", Environment.NewLine);
                }
            }

            if (processErrors)
            {
                // With processErrors set, also appends the stack of the logging call itself, which
                // differs from the exception's own trace.
                sb.AppendFormat("{0}Error Description: {0}", Environment.NewLine);
                sb.AppendLine(Environment.StackTrace);
            }
        }

        #endregion
    }
}
