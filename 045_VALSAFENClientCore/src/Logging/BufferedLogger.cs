using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Threading;

  /// <summary>
  ///   A base class for buffered logging objects.
  /// </summary>
  public abstract class BufferedLogger : ILog
  {
    /// <summary>
    /// The buffer.
    /// </summary>
    private readonly Queue<Tuple<LogLevel, string, int, DateTime>> buffer;

    /// <summary>
    /// The length of the buffer.
    /// </summary>
    private readonly int bufferLength;

    /// <summary>
    /// The log level.
    /// </summary>
    private readonly LogLevel logLevel;

    /// <summary>
    /// Guards the buffer and the Flush call, so messages from several threads are queued and
    /// flushed one at a time.
    /// </summary>
    private readonly object sync = new object();


    /// <summary>
    ///   Initializes a new instance of the <see cref="BufferedLogger" /> class.
    /// </summary>
    /// <param name="logLevel">The log level.</param>
    /// <param name="bufferLength">Length of the buffer.</param>
    protected BufferedLogger(LogLevel logLevel, int bufferLength)
    {
      this.logLevel = logLevel;
      this.bufferLength = bufferLength;
      // Capacity is one above the limit because Append enqueues before trimming, so the queue
      // briefly holds bufferLength + 1 items.
      this.buffer = new Queue<Tuple<LogLevel, string, int, DateTime>>(this.bufferLength + 1);
    }

    /// <summary>
    ///   Gets a value indicating whether this logger is enabled for debug messages.
    /// </summary>
    public bool IsDebugEnabled
    {
      get
      {
        // LogLevel is tested as a set of flags: each level is enabled only if its bit is in the
        // configured value.
        return (this.logLevel & LogLevel.Debug) == LogLevel.Debug;
      }
    }

    /// <summary>
    ///   Gets a value indicating whether this logger is enabled for informational messages.
    /// </summary>
    public bool IsInfoEnabled
    {
      get
      {
        return (this.logLevel & LogLevel.Info) == LogLevel.Info;
      }
    }

    /// <summary>
    ///   Gets a value indicating whether this logger is enabled for warning messages.
    /// </summary>
    public bool IsWarnEnabled
    {
      get
      {
        return (this.logLevel & LogLevel.Warn) == LogLevel.Warn;
      }
    }

    /// <summary>
    ///   Gets a value indicating whether this logger is enabled for error messages.
    /// </summary>
    public bool IsErrorEnabled
    {
      get
      {
        return (this.logLevel & LogLevel.Error) == LogLevel.Error;
      }
    }

    /// <summary>
    ///   Gets a value indicating whether this logger is enabled for fatal error messages.
    /// </summary>
    public bool IsFatalEnabled
    {
      get
      {
        return (this.logLevel & LogLevel.Fatal) == LogLevel.Fatal;
      }
    }

    /// <summary>
    /// Writes an exception and a message to the logger as debug information.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Debug<T>(Exception exception, T message)
    {
      // The exception chain is appended after the message text; the StringBuilder then goes
      // through the generic overload, which calls ToString.
      var sb = new StringBuilder(message.ToString());
      this.BuildException(exception, sb);
      this.Debug(sb);
    }

    /// <summary>
    /// Writes information to the logger with the format as debug log level.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">Additional arguments for the format.</param>
    public void Debug(string format, params object[] args)
    {
      // The formatted string goes to the generic overload, which adds it to the buffer.
      this.Debug<string>(FormatMessage(format, args));
    }

    /// <summary>
    /// Writes information to the logger with the format and exception as debug log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="format">The format.</param>
    /// <param name="args">Additional arguments for the format.</param>
    public void Debug(Exception exception, string format, params object[] args)
    {
      var sb = new StringBuilder(FormatMessage(format, args));
      this.BuildException(exception, sb);
      this.Debug(sb);
    }

    /// <summary>
    /// Logs an object as debug log level.
    /// </summary>
    /// <param name="message">The message to log.</param>
    /// <typeparam name="T"></typeparam>
    public void Debug<T>(T message)
    {
      // Every message is buffered, whether or not Debug is enabled; only flushing depends on the
      // level.
      this.Append(LogLevel.Debug, message.ToString());
    }

    /// <summary>
    /// Logs an object with exception as info log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Info<T>(Exception exception, T message)
    {
      var sb = new StringBuilder(message.ToString());
      this.BuildException(exception, sb);
      this.Info(sb);
    }

    /// <summary>
    /// Logs information in info format.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">Additional arguments for the format.</param>
    public void Info(string format, params object[] args)
    {
      this.Info<string>(FormatMessage(format, args));
    }

    /// <summary>
    /// Logs information with exception as info log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="format">The format.</param>
    /// <param name="args">Additional arguments for the format.</param>
    public void Info(Exception exception, string format, params object[] args)
    {
      var sb = new StringBuilder(FormatMessage(format, args));
      this.BuildException(exception, sb);
      this.Info(sb);
    }

    /// <summary>
    /// Logs an object as info log level.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Info<T>(T message)
    {
      this.Append(LogLevel.Info, message.ToString());
    }

    /// <summary>
    /// Writes an exception and a message to the logger as warning information.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Warn<T>(Exception exception, T message)
    {
      var sb = new StringBuilder(message.ToString());
      this.BuildException(exception, sb);
      this.Warn(sb);
    }

    /// <summary>
    /// Writes information to the logger with the format as warning log level.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">The arguments for the format.</param>
    public void Warn(string format, params object[] args)
    {
      this.Warn<string>(FormatMessage(format, args));
    }

    /// <summary>
    /// Writes an exception and format to the logger in warning log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="format">The format.</param>
    /// <param name="args">The arguments for the format.</param>
    public void Warn(Exception exception, string format, params object[] args)
    {
      var sb = new StringBuilder(FormatMessage(format, args));
      this.BuildException(exception, sb);
      this.Warn(sb);
    }

    /// <summary>
    /// Warns an object with warning log level.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Warn<T>(T message)
    {
      this.Append(LogLevel.Warn, message.ToString());
    }

    /// <summary>
    /// Logs an exception and an object as error log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Error<T>(Exception exception, T message)
    {
      var sb = new StringBuilder(message.ToString());
      this.BuildException(exception, sb);
      this.Error(sb);
    }

    /// <summary>
    /// Writes information as error log level.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">The fromat args.</param>
    public void Error(string format, params object[] args)
    {
      this.Error<string>(FormatMessage(format, args));
    }

    /// <summary>
    /// Writes information as error log format with exception.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="format">The message format.</param>
    /// <param name="args">The message format args.</param>
    public void Error(Exception exception, string format, params object[] args)
    {
      var sb = new StringBuilder(FormatMessage(format, args));
      this.BuildException(exception, sb);
      this.Error(sb);
    }

    /// <summary>
    /// Logs an object as error log level.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Error<T>(T message)
    {
      this.Append(LogLevel.Error, message.ToString());
    }

    /// <summary>
    /// Writes an exception and formatted message as fatal log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Fatal<T>(Exception exception, T message)
    {
      var sb = new StringBuilder(message.ToString());
      this.BuildException(exception, sb);
      this.Fatal(sb);
    }

    /// <summary>
    /// Writes information as fatal log level.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">The format args.</param>
    public void Fatal(string format, params object[] args)
    {
      this.Fatal<string>(FormatMessage(format, args));
    }

    /// <summary>
    /// Writes an exception and formatted message as fatal log level.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="format">The format.</param>
    /// <param name="args">The format args.</param>
    public void Fatal(Exception exception, string format, params object[] args)
    {
      var sb = new StringBuilder(FormatMessage(format, args));
      // Only this Fatal overload adds the current environment stack trace after the exception
      // chain.
      this.BuildException(exception, sb, true);
      this.Fatal(sb);
    }

    /// <summary>
    /// Logs an object as fatal log level.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <typeparam name="T"></typeparam>
    public void Fatal<T>(T message)
    {
      this.Append(LogLevel.Fatal, message.ToString());
    }

    /// <summary>
    /// The flush implementation.
    /// </summary>
    /// <param name="messages">
    /// The messages.
    /// </param>
    protected abstract void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> messages);

    /// <summary>
    /// Formats the message.
    /// </summary>
    /// <param name="format">
    /// The format.
    /// </param>
    /// <param name="args">
    /// The args.
    /// </param>
    /// <returns>
    /// returns the formatted message
    /// </returns>
    private static string FormatMessage(string format, object[] args)
    {
      try
      {
        // Fails with FormatException when placeholders and args don't match, e.g. "{1}" with one
        // argument.
        return string.Format(format, args);
      }
      catch (FormatException)
      {
      }

      // On a bad format the raw format string is logged unchanged, so a bad placeholder never
      // loses the message.
      return format;
    }

    /// <summary>
    /// Appends the level with a message.
    /// </summary>
    /// <param name="level">The level.</param>
    /// <param name="message">The message.</param>
    private void Append(LogLevel level, string message)
    {
      try
      {
        // Thread id and local time are taken before the lock, so they reflect the caller, not when
        // the lock was won.
        var tuple = Tuple.Create(level, message, Thread.CurrentThread.ManagedThreadId, DateTime.Now);

        lock (this.sync)
        {
          this.buffer.Enqueue(tuple);

          // Keeps only the newest bufferLength messages. With bufferLength 3, the fourth message
          // pushes out the first.
          if (this.buffer.Count > this.bufferLength)
          {
            this.buffer.Dequeue();
          }

          // Flush gets the whole queue, including disabled lower-level messages still held. These
          // serve as context before an enabled message.
          if ((this.logLevel & level) == level)
          {
            // Flush runs while the lock is held, so no other thread changes the queue during it.
            this.Flush(this.buffer);
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// builds an exception into a string of words.
    /// </summary>
    /// <param name="e">
    /// The e.
    /// </param>
    /// <param name="builder">
    /// The builder.
    /// </param>
    /// <param name="includeEnvironmentStackTrace">flag to include environment stack trace</param>
    private void BuildException(Exception e, StringBuilder builder, bool includeEnvironmentStackTrace = false)
    {
      // Walks the InnerException chain from the outermost exception. Each level adds its type
      // name, message and stack trace.
      while (e != null)
      {
        builder.AppendFormat("{0}[{1}] Message = [{2}]{0}{3}", Environment.NewLine, e.GetType().FullName, e.Message, e.StackTrace);
        e = e.InnerException;
        if (e != null)
        {
          // The marker sits between levels only, never after the innermost exception.
          builder.AppendFormat("INNER EXCEPTION:{0}", Environment.NewLine);
        }
      }

      if (includeEnvironmentStackTrace)
      {
        // Adds the current call stack, which shows where the logging call was made. The exception
        // stack traces only show where each exception was thrown.
        builder.AppendFormat("{0}ENVIRONMENT STACKTRACE:{0}", Environment.NewLine);
        builder.AppendLine(Environment.StackTrace);
      }
    }
  }
}
