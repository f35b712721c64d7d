/*
 * Keeps a bounded in-memory queue of recent log entries and hands it to a subclass's Flush
 * whenever an entry arrives at a level the logger is configured for. Every public overload formats
 * its text, appends the exception chain where one is given, and ends in Append, which stamps the
 * entry with level, thread id and time under mBufferLock. LogLevel values nest (Fatal 1, Error 3,
 * Warn 7, Info 15, Debug 31), so entries below the configured level stay queued as context and are
 * written with the next entry that does pass. Subclasses supply Flush, and Finish hands the
 * remaining queue to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Operations.Logger
{
  public abstract class BufferedLogger : ILog
  {
    /// <summary>
    /// Each entry is level, message, managed thread id and timestamp (Item1 to Item4), the layout
    /// that Flush implementations read.
    /// </summary>
    private readonly Queue<Tuple<LogLevel, string, int, DateTime>> mBuffer;
    /// <summary>
    /// Guards mBuffer; Append holds it across the enqueue, the trim and the Flush call.
    /// </summary>
    private readonly object mBufferLock = new object();
    private readonly LogLevel mLevel;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private readonly int mLoggerBufferLength;

    protected BufferedLogger (LogLevel enabledLevels, int bufferLength)
    {
      mLevel = enabledLevels;
      mLoggerBufferLength = bufferLength;
      // Capacity is one above the limit because Append enqueues before it trims, so the queue
      // briefly holds bufferLength + 1 entries.
      mBuffer = new Queue<Tuple<LogLevel, string, int, DateTime>> (bufferLength + 1);
    }

    /// <summary>
    /// Level checks test bit-mask containment: with mLevel = Warn (7), IsErrorEnabled tests 7 &amp;
    /// 3 == 3 and is true, while IsInfoEnabled tests 7 &amp; 15 == 7 and is false.
    /// </summary>
    public bool IsDebugEnabled
    {
      get{ return (mLevel & LogLevel.Debug) == LogLevel.Debug; }
    }

    public bool IsInfoEnabled
    {
      get{ return (mLevel & LogLevel.Info) == LogLevel.Info; }
    }

    public bool IsWarnEnabled
    {
      get{ return (mLevel & LogLevel.Warn) == LogLevel.Warn; }
    }

    public bool IsErrorEnabled
    {
      get{ return (mLevel & LogLevel.Error) == LogLevel.Error; }
    }

    public bool IsFatalEnabled
    {
      get{ return (mLevel & LogLevel.Fatal) == LogLevel.Fatal; }
    }

    protected int BufferLength
    {
      get{ return mLoggerBufferLength; }
    }

    #region NLog compatible API

    /// <summary>
    /// Debug(sb) below binds to Debug&lt;StringBuilder&gt;, so the built text reaches Append
    /// through ToString; a null message throws here, outside Append's catch.
    /// </summary>
    public void Debug<T>(Exception exception, T message)
    {
      StringBuilder sb = new StringBuilder (message.ToString ());
      AppendExceptionMessage (exception, sb);
      Debug (sb);
    }

    public void Debug (string message, params object[] args)
    {
      // The explicit type argument picks the generic overload, so this call goes to Append rather
      // than back into this method.
      Debug<string> (FormatMessage (message, args));
    }

    public void Debug (Exception exception, string message, params object[] args)
    {
      StringBuilder sb = new StringBuilder (FormatMessage (message, args));
      AppendExceptionMessage (exception, sb);
      Debug (sb);
    }

    public void Debug<T>(T message)
    {
      Append (LogLevel.Debug, message.ToString ());
    }

    public void Info<T>(Exception exception, T message)
    {
      StringBuilder sb = new StringBuilder (message.ToString ());
      AppendExceptionMessage (exception, sb);
      Info (sb);
    }

    public void Info (string message, params object[] args)
    {
      Info<string> (FormatMessage (message, args));
    }

    public void Info (Exception exception, string message, params object[] args)
    {
      StringBuilder sb = new StringBuilder (FormatMessage (message, args));
      AppendExceptionMessage (exception, sb);
      Info (sb);
    }

    public void Info<T> (T message)
    {
      Append (LogLevel.Info, message.ToString ());
    }

    public void Warn<T> (Exception exception, T message)
    {
      StringBuilder sb = new StringBuilder (message.ToString ());
      AppendExceptionMessage (exception, sb);
      Warn (sb);
    }

    public void Warn (string message, params object[] args)
    {
      Warn<string> (FormatMessage (message, args));
    }

    public void Warn (Exception exception, string message, params object[] args)
    {
      StringBuilder sb = new StringBuilder (FormatMessage (message, args));
      AppendExceptionMessage(exception, sb);
      Warn (sb);
    }

    public void Warn<T> (T message)
    {
      Append (LogLevel.Warn, message.ToString());
    }
  
    public void Error<T>(Exception exception, T message)
    {
      StringBuilder sb = new StringBuilder (message.ToString ());
      AppendExceptionMessage (exception, sb);
      Error (sb);
    }

    public void Error (string message, params object[] args)
    {
      Error<string> (FormatMessage (message, args));
    }

    public void Error (Exception exception, string message, params object[] args)
    {
      StringBuilder sb = new StringBuilder (FormatMessage (message, args));
      AppendExceptionMessage(exception, sb);
      Error (sb);
    }

    public void Error<T>(T message)
    {
      Append (LogLevel.Error, message.ToString ());
    }

    public void Fatal<T>(Exception exception, T message)
    {
      StringBuilder sb = new StringBuilder (message.ToString ());
      AppendExceptionMessage (exception, sb);
      Fatal (sb);
    }

    public void Fatal (string message, params object[] args)
    {
      Fatal<string> (FormatMessage (message, args));
    }

    public void Fatal (Exception exception, string message, params object[] args)
    {
      StringBuilder sb = new StringBuilder (FormatMessage (message, args));
      // Only this Fatal overload passes withStackTrace, which adds the current call stack after
      // the exception chain.
      AppendExceptionMessage (exception, sb, true);
      Fatal (sb);
    }

    public void Fatal<T>(T message)
    {
      Append (LogLevel.Fatal, message.ToString());
    }
    #endregion

    /// <summary>
    /// Text that does not fit args is logged unformatted: "{0} of {1}" with one argument throws
    /// FormatException and is returned as given.
    /// </summary>
    private static string FormatMessage (string message, object[] args)
    {
      try
      {
        return string.Format (message, args);
      }
      catch (FormatException)
      {
        return message;
      }
    }

    /// <summary>
    /// Virtual so a subclass can supply the timestamp; the default is local time.
    /// </summary>
    protected virtual DateTime GetDateTime()
    {
      return DateTime.Now;
    }

    protected virtual void Append (LogLevel level, string message)
    {
      // Any exception from building, queuing or flushing is swallowed, so a failing Flush never
      // reaches the caller.
      try
      {
        // The entry is built before the lock is taken, so the thread id and time are those of the
        // calling thread.
        Tuple<LogLevel, string, int, DateTime> entry = Tuple.Create (level, message, Thread.CurrentThread.ManagedThreadId, GetDateTime());

        lock (mBufferLock)
        {
          mBuffer.Enqueue (entry);
          // Drops the oldest entry once the queue exceeds BufferLength; with 50, the 51st entry
          // pushes out the first.
          if (mBuffer.Count > BufferLength)
          {
            mBuffer.Dequeue ();
          }

          // Same containment test as the Is*Enabled properties: with mLevel = Warn (7), an Info
          // (15) entry fails and waits in the queue, while a later Error (3) passes and flushes it
          // along with the rest.
          if ((mLevel & level) == level)
          {
            Flush (mBuffer);
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Walks the InnerException chain outermost first, writing the type, message and stack trace of
    /// each on its own line.
    /// </summary>
    private void AppendExceptionMessage (Exception exception, StringBuilder stringBuilder, bool withStackTrace = false)
    {
      while (exception != null)
      {
        stringBuilder.AppendFormat (
          "{0} Exception type {1}, Message: {2}, StackTrace: {3}",
          Environment.NewLine,
          exception.GetType ().FullName, 
          exception.Message, 
          exception.StackTrace);
      
        exception = exception.InnerException;

        if (exception != null) 
        {
          stringBuilder.AppendFormat ("{0} InnerException: ", Environment.NewLine);
        }
      }

      if (withStackTrace)
      {
        stringBuilder.AppendFormat ("{0} Stack Trace: ", Environment.NewLine);
        stringBuilder.AppendLine (Environment.StackTrace);
      }
    }

    /// <summary>
    /// Passes the queue to Flush regardless of level, so entries held back as context are handed
    /// over too.
    /// </summary>
    public void Finish()
    {
      Flush(mBuffer);
    }
    protected abstract void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> buffer);
  }
}
