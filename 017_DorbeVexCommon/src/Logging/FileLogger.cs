/*
 * Logger that appends timestamped lines to one file and keeps a short queue of recent lines. Each
 * level overload formats its message and appends any exception chain, then hands the text to
 * WriteMessageToLog. That method always queues the line but touches the disk only when the line's
 * level is enabled in _level. It then flushes every queued line, so up to 20 earlier lines of
 * disabled levels are written first. Write failures are swallowed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace DorbeVex.Common.Logging {
	public class FileLogger : ILog {

		/// <summary>
		/// Bit flags: a level is enabled only when all of its bits are set here, the test used by
		/// both the Is*Enabled properties and the flush.
		/// </summary>
		readonly LogLevel _level;
		readonly string _logPath;
		/// <summary>
		/// Guards the queue and the file, so lines from several threads are neither interleaved nor
		/// lost between enqueue and flush.
		/// </summary>
		readonly object _sync = new object();
		/// <summary>
		/// Holds lines not yet written; trimmed to the newest 20 before each flush.
		/// </summary>
		readonly System.Collections.Generic.Queue<string> _writeQueue;

		/// <summary>
		/// Null or empty arguments throw, and a missing directory is created here. The file itself
		/// is opened afresh on each enabled write.
		/// </summary>
		public FileLogger(string outputDirectory, string fileName, LogLevel logLevel) {
			if (string.IsNullOrEmpty(outputDirectory)) {
				throw new ArgumentNullException("outputDirectory");
			}

			if (string.IsNullOrEmpty(fileName)) {
				throw new ArgumentNullException("fileName");
			}

			_level = logLevel;
			// Capacity 21 covers the moment a 21st line is enqueued, just before the oldest is
			// dropped.
			_writeQueue = new System.Collections.Generic.Queue<string>(21);

			if (!Directory.Exists(outputDirectory)) {
				Directory.CreateDirectory(outputDirectory);
			}
			_logPath = Path.Combine(outputDirectory, fileName);
		}

		public bool IsDebugEnabled
		{
			get { return ((_level & LogLevel.Debug) == LogLevel.Debug); }
		}

		public bool IsInfoEnabled
		{
			get { return ((_level & LogLevel.Info) == LogLevel.Info); }
		}

		public bool IsWarnEnabled
		{
			get { return ((_level & LogLevel.Warn) == LogLevel.Warn); }
		}

		public bool IsErrorEnabled
		{
			get { return ((_level & LogLevel.Error) == LogLevel.Error); }
		}

		public bool IsFatalEnabled
		{
			get { return ((_level & LogLevel.Fatal) == LogLevel.Fatal); }
		}

		/// <summary>
		/// The message's ToString text gets the exception chain appended, so a null message throws
		/// here. The StringBuilder then binds to Debug&lt;T&gt;(T), which logs its text.
		/// </summary>
		public void Debug<T>(Exception exception, T message) {
			var complete = new StringBuilder(message.ToString());
			WriteException(exception, complete, false);
			Debug(complete);
		}

		public void Debug(string format, params object[] args) {
			// The explicit type argument routes to the generic overload rather than back into this
			// params overload.
			Debug<string>(FormatMessage(format, args));
		}

		public void Debug(Exception exception, string format, params object[] args) {
			var complete = new StringBuilder(FormatMessage(format, args));
			WriteException(exception, complete, false);
			Debug(complete);
		}

		public void Debug<T>(T message) {
			WriteMessageToLog(LogLevel.Debug, message.ToString());
		}

		public void Info<T>(Exception exception, T message) {
			var complete = new StringBuilder(message.ToString());
			WriteException(exception, complete, false);
			Info(complete);
		}

		public void Info(string format, params object[] args) {
			Info<string>(FormatMessage(format, args));
		}

		public void Info(Exception exception, string format, params object[] args) {
			var complete = new StringBuilder(FormatMessage(format, args));
			WriteException(exception, complete, false);
			Info(complete);
		}

		public void Info<T>(T message) {
			WriteMessageToLog(LogLevel.Info, message.ToString());
		}

		public void Warn<T>(Exception exception, T message) {
			var complete = new StringBuilder(message.ToString());
			WriteException(exception, complete, false);
			Warn(complete);
		}

		public void Warn(string format, params object[] args) {
			Warn<string>(FormatMessage(format, args));
		}

		public void Warn(Exception exception, string format, params object[] args) {
			var complete = new StringBuilder(FormatMessage(format, args));
			WriteException(exception, complete, false);
			Warn(complete);
		}

		public void Warn<T>(T message) {
			WriteMessageToLog(LogLevel.Warn, message.ToString());
		}

		public void Error<T>(Exception exception, T message) {
			var complete = new StringBuilder(message.ToString());
			WriteException(exception, complete, false);
			Error(complete);
		}

		public void Error(string format, params object[] args) {
			Error<string>(FormatMessage(format, args));
		}

		public void Error(Exception exception, string format, params object[] args) {
			var complete = new StringBuilder(FormatMessage(format, args));
			WriteException(exception, complete, false);
			Error(complete);
		}

		public void Error<T>(T message) {
			WriteMessageToLog(LogLevel.Error, message.ToString());
		}

		public void Fatal<T>(Exception exception, T message) {
			var complete = new StringBuilder(message.ToString());
			WriteException(exception, complete, false);
			Fatal(complete);
		}

		public void Fatal(string format, params object[] args) {
			Fatal<string>(FormatMessage(format, args));
		}

		public void Fatal(Exception exception, string format, params object[] args) {
			var complete = new StringBuilder(FormatMessage(format, args));
			// Only this overload passes true, so it alone appends the current call stack after the
			// exception chain.
			WriteException(exception, complete, true);
			Fatal(complete);
		}

		public void Fatal<T>(T message) {
			WriteMessageToLog(LogLevel.Fatal, message.ToString());
		}

		/// <summary>
		/// When string.Format throws FormatException, the raw format is returned. For example, "{0}
		/// {1}" with one argument is logged as written.
		/// </summary>
		static string FormatMessage(string format, object[] args) {
			try {
				return string.Format(format, args);
			}
			catch (FormatException) { } // ignore formatting errors
			return format;
		}

		private void WriteMessageToLog(LogLevel logLevel, string message) {
			// Line layout: local time in invariant culture, managed thread id, level name and
			// message, separated by spaces.
			var complete = string.Format("{0} {1} {2} {3}", DateTime.Now.ToString(CultureInfo.InvariantCulture), Thread.CurrentThread.ManagedThreadId, logLevel, message);

			try {
				lock (_sync) {
					_writeQueue.Enqueue(complete);

					// only save the last 20 lines
					if (_writeQueue.Count > 20) {
						// Dropping the oldest caps the queue at 20, so a long run of
						// disabled-level lines keeps only the newest 20.
						_writeQueue.Dequeue();
					}

					// only flush to file if the log level is correct
					if ((_level & logLevel) == logLevel) {
						// 2097152 = 1024 * 1024 * 2 (2MB)
						FileInfo fi = new FileInfo(_logPath);
						// The file is appended to only while it is under 2097152 bytes. At that
						// size, or when the file is absent, the StreamWriter overwrites it and
						// starts it afresh.
						bool alreadyExists = fi.Exists && (fi.Length < 2097152);

						using (var file = new StreamWriter(_logPath, alreadyExists, Encoding.Default)) {
							// Draining the whole queue writes the held lines in arrival order and
							// leaves the queue empty for the next batch.
							while (_writeQueue.Count > 0) {
								file.WriteLine(_writeQueue.Dequeue());
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// ignore & swallow
			}
		}

		/// <summary>
		/// Walks the InnerException chain, adding type name, message and stack trace for each
		/// exception, with an Inner Exception marker between them. An exception with one inner
		/// therefore gives two blocks; fatality adds the current stack at the end.
		/// </summary>
		private void WriteException(Exception ex, StringBuilder complete, bool fatality) {
			while (ex != null) {
				complete.AppendFormat("{0}{1}: {2}{3}", Environment.NewLine, ex.GetType().FullName, ex.Message, ex.StackTrace);
				ex = ex.InnerException;
				if (ex != null) {
					complete.AppendFormat("{0}Inner Exception--> ", Environment.NewLine);
				}
			}

			if (fatality) {
				complete.AppendFormat("{0}***Last Stack ***{0}", Environment.NewLine);
				complete.AppendLine(Environment.StackTrace);
			}
		}
	}
}
