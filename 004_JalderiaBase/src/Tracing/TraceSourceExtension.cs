/*
 * Formats trace lines as comma-separated records and writes them to a TraceSource's listeners. The
 * TraceMessage and TraceException extensions build the text with FormatMessage and
 * FormatException, then pass it to TraceMessageUnsafe, which writes to the listeners under a lock.
 * Any exception raised while formatting or writing is swallowed. One TraceException overload drops
 * the stack trace when the exception text matches the previous one.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Jalderia.Base.Tracing
{
	public static class TraceSourceExtension
	{
		/// <summary>
		/// Produces a UTC timestamp, a one-letter severity, the process id and thread id separated
		/// by a space, the source, and the quoted message. For example, Warning, source S and
		/// "x={0}" with 3 give "&lt;time&gt;,W,&lt;pid&gt; &lt;tid&gt;,S,\"x=3\"". Types other than
		/// the four named ones map to V.
		/// </summary>
		public static string FormatMessage(TraceEventType type, string source, string message, params object[] parameters)
		{
			string severityText;
			switch (type)
			{
				case TraceEventType.Critical:     severityText = "C"; break;
				case TraceEventType.Error:        severityText = "E"; break;
				case TraceEventType.Warning:      severityText = "W"; break;
				case TraceEventType.Information:  severityText = "I"; break;
				case TraceEventType.Verbose:
				default:                          severityText = "V"; break;
			}

			// With no parameters the message is used as is, so braces inside it do not cause a
			// format error.
			return string.Format("{0},{1},{2} {3},{4},\"{5}\"",
				DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
				severityText,
				Process.GetCurrentProcess().Id,
				Thread.CurrentThread.ManagedThreadId,
				source,
				parameters == null || parameters.Length == 0 ? message : string.Format(message, parameters));
		}

		/// <summary>
		/// Flattens the full exception text, including the stack trace, onto one line by replacing
		/// CRLF with spaces; a bare LF stays.
		/// </summary>
		public static string FormatException(Exception e, string message, params object[] parameters)
		{
			return FormatException(e.ToString().Replace("\r\n", " "), message, parameters);
		}

		/// <summary>
		/// Uses only the exception's Message, so the stack trace and inner exceptions are left out.
		/// </summary>
		public static string FormatExceptionWithoutStactrace(Exception e, string message, params object[] parameters)
		{
			return FormatException(e.Message, message, parameters);
		}

		// append exception report to an user message
		static string FormatException(string exceptionText, string message, params object[] parameters)
		{
			// A null message appends nothing; otherwise the message is formatted with its
			// parameters and appended after a semicolon.
			return string.Format("exception {0}{1}", exceptionText, message == null ? "" : string.Format("; {0}", string.Format(message, parameters)));
		}

		/// <summary>
		/// Never throws: a bad placeholder or a failing listener is discarded without any trace.
		/// </summary>
		public static void TraceMessage(this TraceSource traceSource, TraceEventType type, string message, params object[] parameters)
		{
			try
			{
				var formatedMessage = FormatMessage(type, traceSource.Name, message, parameters);
				TraceMessageUnsafe(formatedMessage, traceSource);
			}
			catch
			{
				// do nothing
			}
		}

		public static void TraceException(this TraceSource traceSource, TraceEventType type, Exception e, string message, params object[] parameters)
		{
			try
			{
				var formatedMesage = FormatException(e, message, parameters);
				// FormatMessage gets no parameters here, so braces in the exception text are not
				// treated as placeholders.
				var formatedMessage = FormatMessage(type, traceSource.Name, formatedMesage);
				TraceMessageUnsafe(formatedMessage, traceSource);
			}
			catch
			{
				// do nothing
			}
		}

		/// <summary>
		/// previousException holds the last full text; pass the same variable on each call so an
		/// identical repeat is logged by its message only.
		/// </summary>
		public static void TraceException(this TraceSource traceSource, TraceEventType type, Exception e, ref string previousException, string message, params object[] parameters)
		{
			try
			{
				var fullExceptionText = FormatException(e, message, parameters);
				// On a repeat, previousException stays unchanged; a different text replaces it, so
				// alternating between two exceptions logs the full text every time.
				if (!string.IsNullOrEmpty(previousException) && fullExceptionText == previousException)
				{
					fullExceptionText = FormatExceptionWithoutStactrace(e, message, parameters);
				}
				else
				{
					previousException = fullExceptionText;
				}
				var formatedMessage = FormatMessage(type, traceSource.Name, fullExceptionText);
				TraceMessageUnsafe(formatedMessage, traceSource);
			}
			catch
			{
				// do nothing
			}
		}

		/// <summary>
		/// Locks the listener collection's SyncRoot so concurrent callers do not interleave their
		/// writes.
		/// </summary>
		private static void TraceMessageUnsafe(string formatedMessage, TraceSource traceSource)
		{
			// Trace is thread safe but TraceSource is not
			// http://stackoverflow.com/questions/1007821/is-tracesource-thread-safe
			lock (((System.Collections.ICollection)traceSource.Listeners).SyncRoot)
			{
				foreach (TraceListener listener in traceSource.Listeners)
				{
					listener.WriteLine(formatedMessage);
				}
			}
			// Flush runs after the lock has been released.
			traceSource.Flush();
		}
	}
}
