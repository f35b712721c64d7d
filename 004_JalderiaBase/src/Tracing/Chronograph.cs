/*
 * Measures wall-clock time since construction. When disposed through IDisposable, for example by a
 * using block, it writes a Verbose trace message with the description and the elapsed
 * milliseconds. A null trace source makes disposal do nothing.
 */
using System;
using System.Diagnostics;

namespace Jalderia.Base.Tracing
{
	public class Chronograph : IDisposable
	{
		readonly DateTime creationTime = DateTime.Now;
		readonly string description;
		readonly TraceSource traceSource;

		public double Duration
		{
			get { return (DateTime.Now - creationTime).TotalMilliseconds; }
		}

		public Chronograph(TraceSource traceSource, string description = null)
		{
			this.traceSource = traceSource;
			this.description = description;
		}

		void IDisposable.Dispose()
		{
			if (traceSource != null)
				traceSource.TraceMessage(TraceEventType.Verbose, "chronograph: {0}; duration in milliseconds:{1}", description, Duration);
		}
	}
}
