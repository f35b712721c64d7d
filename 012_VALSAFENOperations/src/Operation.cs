/*
 * Operation is a scoped log context that nests per thread. Each instance gets a process-wide
 * sequential id, weakly links to the thread's current operation as its parent, and becomes the
 * current one itself. Publish registers it in the shared statistics and writes a framed start line
 * once; later calls write publish lines. Dispose makes the parent current again, writes the finish
 * line with elapsed time and adds the elapsed time and item count to statistics. The ILog members
 * publish the operation if needed and write through its log; Error and Fatal also record errors in
 * statistics. OperationMessageFormatter supplies the frames around each line.
 */
using JetBrains.Annotations;
using Operations.Logger;
using VALSAFEN.SharedEverywhere.Exstensions;
using System;
using System.Diagnostics;
using System.Threading;

namespace Operations
{
    /// <summary>
    /// Also implements ILog, so an operation can be passed wherever a log is expected and adds its
    /// id chain and frame to every line.
    /// </summary>
    [DebuggerDisplay("[{Message}]")]
    public class Operation : IDisposable, ILogged, ILog, IStatisticsItemContainer
    {
        /// <summary>
        /// Shared by all operations; each registers its own item here on its first Publish when
        /// statistics logging is on.
        /// </summary>
        public static readonly OperationStatistics Statistics = new OperationStatistics();

        /// <summary>
        /// Parent is the thread's current operation, or AppWorkingOperation.Instance if there is
        /// none. This instance becomes current before anything is logged. The log is fixed now: the
        /// given one or the shared log. The stopwatch starts before the optional immediate Publish,
        /// so elapsed times include the start logging.
        /// </summary>
        public Operation(string message, long itemsCount = 0, ReportLogModes reportLogMode = ReportLogModes.StartAndFinish, LogLevel logLevel = LogLevel.System, ILog log = null, bool delayedPublish = false)
        {
            var parentOperation = _currentOperation ?? AppWorkingOperation.Instance;
            _currentOperation = this;
            if (parentOperation != null)
            {
                SetParentOperation(parentOperation);
            }

            Message = message;
            ItemsCount = itemsCount;
            _logLevel = logLevel;
            _id = GetNextId();
            ReportLogMode = reportLogMode;
            _log = log ?? SharedLog;
            this._timer.Start();
            if (!delayedPublish)
            {
                Publish();
            }
        }

        /// <summary>
        /// Unlike the other constructor, this has no fallback to the app operation as parent and no
        /// items count. The log is resolved lazily from getLog on first use of Log.
        /// </summary>
        public Operation(string message, ReportLogModes reportLogMode, LogLevel logLevel = LogLevel.System, Func<ILog> getLog = null, bool delayedPublish = false)
        {
            var parentOperation = _currentOperation;
            _currentOperation = this;
            if (parentOperation != null)
            {
                SetParentOperation(parentOperation);
            }

            Message = message;
            _logLevel = logLevel;
            _getLog = getLog;
            _id = GetNextId();
            ReportLogMode = reportLogMode;
            _timer.Start();
            if (!delayedPublish)
            {
                Publish();
            }
        }

        public bool IsPublished {get; private set; }

        public bool WriteStatisticsOnFinished { get; set; }

        /// <summary>
        /// Created on first read from the log manager and reused after that.
        /// </summary>
        public static ILog SharedLog => _sharedLog ?? (_sharedLog = Context.I.LogManager.GetLog<Operation>());

        /// <summary> 
        /// WARNING: This property must be used ONLY for aggregation operations! 
        /// Other operations must use InTheSameContext to set the current operation.
        /// </summary>
        [CanBeNull]
        public static Operation Current
        {
            get { return _currentOperation; }
            set { _currentOperation = value; }
        }

        /// <summary>
        /// The current operation, or, when none is set, a new one that only logs (no start and
        /// finish records) and becomes the current one.
        /// </summary>
        [NotNull]
        public static Operation CurrentOrNew => _currentOperation ?? new Operation(string.Empty, 0, ReportLogModes.None);
        
        public string Message { get; set; }

        public LogLevel LogLevel => _logLevel;

        public long Id => _id;

        public ReportLogModes ReportLogMode { get; set; }

        public OperationTypes State { get; set; }

        public static bool ReportToConsole { get; set; }
        /// <summary>
        /// Gives "[id]" alone, or "[id] &lt;&lt; [parentId]" while the parent is still alive, e.g.
        /// "[7] &lt;&lt; [3]". Only the direct parent is shown, not the whole chain.
        /// </summary>
        protected string OperationsChainDescription
        {
            get
            {
                var curOperationStr = "[" + _id + "]";
                var parentOperation = _parentOperation;
                if (parentOperation != null && parentOperation.TryGetTarget(out Operation parentOper))
                {
                    return curOperationStr + " << [" + parentOper.Id + "]";
                }

                return curOperationStr;
            }
        }

        public static global::Operations.Settings.OperationsSettings Settings
        {
            get { return _settings; }
            // Assigning null goes back to the default settings.
            set { _settings = value ?? new global::Operations.Settings.OperationsSettings(); }
        }

        public static OperationMessageFormatter Formatter
        {
            get { return _formatter; }
            // Null installs a plain OperationMessageFormatter, not the TeamCity formatter used
            // initially.
            set { _formatter = value != null ? value : new OperationMessageFormatter(); }
        }
        /// <summary>
        /// Null when there is no parent or when the weakly held parent has been collected.
        /// </summary>
        public Operation Parent
        {
            get
            {
                if (_parentOperation == null) return null;
                _parentOperation.TryGetTarget(out Operation parent);
                return parent;
            }
        }

        public long ItemsCount { get; set; }      

        /// <summary>
        /// With a parent, the parent becomes current even if this operation was not the current
        /// one. The finish line is written only if a start or publish happened, so an operation
        /// with delayed publish that never logged writes no finish. Statistics use the stopwatch's
        /// elapsed time at this point. OnPublished runs last, so subclasses get a final callback.
        /// </summary>
        public virtual void Dispose()
        {
            State = OperationTypes.OperationCompleted;
            try
            {
                // The parent is held weakly. If it was collected, TryGetTarget sets the current
                // operation to null rather than leaving this disposed one current. With no parent,
                // the current operation is cleared if it is this one.
                if (_parentOperation != null) _parentOperation.TryGetTarget(out _currentOperation); else if (_currentOperation == this) _currentOperation = null;
            }
            catch (Exception) { }
            if (ReportLogMode.HasFlag(ReportLogModes.Finish) && IsPublished)
            {
                var resultMessage = GetFinishLogMessage();
                Log.Write(_logLevel, resultMessage);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Increment(_timer.Elapsed, this.ItemsCount);
            }
            if (this.WriteStatisticsOnFinished)
            {
                Operation.Statistics.Report();
            }
            OnPublished();
        }

        /// <summary>
        /// Resolution order: an existing log, then the getLog factory called once and then dropped,
        /// then the shared log. If the factory returns null, the shared log is cached instead.
        /// </summary>
        public ILog Log
        {
            get
            {
                if (_log != null) return _log;
                if (_getLog != null)
                {
                    _log = _getLog();
                    _getLog = null;
                }
                return _log ?? (_log = SharedLog);
            }
        }

        public OperationStatistics.Item StatisticsItem { get; private set; }

        /// <summary>
        /// Calls are removed by the compiler outside DEBUG builds; even in DEBUG it writes only
        /// when ReportToConsole is set.
        /// </summary>
        [Conditional("DEBUG")]
        protected virtual void Report(string messageType, string message)
        {
            if (ReportToConsole)
            {
                Console.WriteLine(messageType + ": " + message);
            }
        }

        public void SetParentOperation([NotNull] Operation parentOperation)
        {
            // Held weakly so that a child kept alive does not keep its parent alive.
            _parentOperation = new WeakReference<Operation>(parentOperation);
        }

        /// <summary>
        /// The exchange lets exactly one call, across threads, do the first-publish work of
        /// statistics registration and the start line. Every later call writes a publish line only
        /// if the Publish flag is set. OnPublished runs on every call, which subclasses use as a
        /// hook.
        /// </summary>
        public void Publish()
        {
            if (Interlocked.Exchange(ref this._startMessageLogged, 1) == 0)
            {
                if (Context.I.LogManager.LogSettings.LogStatistics)
                {
                    this.StatisticsItem = Statistics.RegisterInStatistics(this, null);
                }

                if (ReportLogMode.HasFlag(ReportLogModes.Start))
                {
                    var resultMessage = GetStartLogMessage();
                    Log?.Write(_logLevel, resultMessage);
                }
            }
            else if (ReportLogMode.HasFlag(ReportLogModes.Publish))
            {
                var resultMessage = GetPublishLogMessage();
                Log?.Write(_logLevel, resultMessage);
            }

            OnPublished();
        }


        /// <summary>
        /// With a Start flag the finish line is drawn as the closing frame of the start line;
        /// otherwise no start frame was opened, so a one-row frame is used. Either way the line
        /// carries the id chain and elapsed time.
        /// </summary>
        protected virtual string GetFinishLogMessage()
        {
            // Braces in the operation's own text are escaped before it is placed into the frame.
            var operationMessage = GetMessage().EscapeBraces();
            // ReSharper disable once ExceptionNotDocumented
            if (ReportLogMode.HasFlag(ReportLogModes.Start))
            {
                return "{0} {1} {2}".F(Formatter.Finish(operationMessage + GetItemsCountMessage()), OperationsChainDescription, GetElapsed());
            }
            return "{0} {1} {2}".F(Formatter.OneRow(operationMessage + GetItemsCountMessage()), OperationsChainDescription, GetElapsed());
        }

        public string GetMessage() => GetMessageInternal();

        public virtual string GetOperationName() => GetMessageInternal();

        protected virtual string GetMessageInternal()
        {
           return Message;
        }

        private string GetPublishLogMessage()
        {
            var operationMessage = GetMessage().EscapeBraces();
            // ReSharper disable once ExceptionNotDocumented
            return "{0} {1} {2}".F(Formatter.Publish(operationMessage + GetItemsCountMessage()), OperationsChainDescription, GetElapsed());
        }

        /// <summary>
        /// Formats the caller's text with args first, then frames it the same way as the
        /// operation's own publish line. This is how the ILog methods build their lines.
        /// </summary>
        [StringFormatMethod("format")]
        public string GetPublishLogMessage(string format, params object[] args)
        {
            var operationMessage = format.F(args).EscapeBraces();
            return "{0} {1} {2}".F(Formatter.Publish(operationMessage + GetItemsCountMessage()), OperationsChainDescription, GetElapsed());
        }

        /// <summary>
        /// Mirrors the finish logic: with a Finish flag the start line opens a frame; otherwise the
        /// whole operation is reported on one row. Elapsed time is left out because it is near zero
        /// at start.
        /// </summary>
        private string GetStartLogMessage()
        {
            var operationMessage = GetMessage().EscapeBraces();
            // ReSharper disable once ExceptionNotDocumented
            if (ReportLogMode.HasFlag(ReportLogModes.Finish))
            {
                return "{0} {1}".F(Formatter.Start(operationMessage + GetItemsCountMessage()), OperationsChainDescription);
            }
            return "{0} {1}".F(Formatter.OneRow(operationMessage + GetItemsCountMessage()), OperationsChainDescription);
        }

        /// <summary>
        /// Appends " x250" when ItemsCount is 250; zero or a negative count adds nothing.
        /// </summary>
        private string GetItemsCountMessage()
        {
            if (this.ItemsCount <= 0)
            {
                return "";
            }
            return " x" + this.ItemsCount;            
        }

        private string GetElapsed()
        {
            return GetElapsedString(_timer.Elapsed);
        }

        /// <summary>
        /// Picks a format by size: 42.5 s gives "42.500", 12 min 3.4 s gives "12:03.4", and 2 h 5
        /// min 7 s gives "2:05:07".
        /// </summary>
        private string GetElapsedString(TimeSpan elapsed)
        {
            if (elapsed.TotalMinutes < 1)
            {
                return elapsed.ToString(@"ss\.fff");
            }

            if (elapsed.TotalHours < 1)
            {
                return elapsed.ToString(@"mm\:ss\.f");
            }

            return elapsed.ToString(@"h\:mm\:ss");
        }

        /// <summary>
        /// Atomic across threads; the counter is static, so the first operation gets id 1 and ids
        /// never repeat within a process.
        /// </summary>
        private long GetNextId()
        {
            return Interlocked.Increment(ref _idCounter);
        }

        #region ILog implementation

        /// <summary>
        /// Marks the operation as published; PublishIfNotPublished relies on this flag. Overrides
        /// should call the base.
        /// </summary>
        protected virtual void OnPublished()
        {
            IsPublished = true;
        }

        public bool IsDebugEnabled => this.Log.IsDebugEnabled;

        public bool IsInfoEnabled => this.Log.IsInfoEnabled;

        public bool IsWarnEnabled => this.Log.IsWarnEnabled;

        public bool IsErrorEnabled => this.Log.IsErrorEnabled;

        public bool IsFatalEnabled => this.Log.IsFatalEnabled;

        /// <summary>
        /// An operation created with delayed publish is published by its first enabled log call, so
        /// its start line comes before the logged message.
        /// </summary>
        private void PublishIfNotPublished()
        {
            if (!IsPublished)
            {
                Publish();
            }
        }

        /// <summary>
        /// An exception message is logged as the text of its GetAllMessages; any other value is
        /// logged as its string or an empty one. The statistics error is recorded even when Fatal
        /// logging is disabled. It is keyed by the exception's type name, or by the message text
        /// for non-exceptions.
        /// </summary>
        public void Fatal<T>(T message)
        {
            var exception = message as Exception;
            if (IsFatalEnabled)
            {
                PublishIfNotPublished();
                var messageStr = exception == null ? message.ToStringOrEmpty() : exception.GetAllMessages();
                var logMessage = GetPublishLogMessage("{0}", messageStr);
                Log.Fatal(logMessage);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(exception == null ? message.ToStringOrEmpty() : exception.GetType().Name);
            }
        }

        public void Fatal<T>(Exception exception, T message)
        {
            if (IsFatalEnabled)
            {
                PublishIfNotPublished();
                GetPublishLogMessage("{0}: {1}", message, exception.GetAllMessages());
                Log.Fatal(exception, message);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(message.ToStringOrEmpty());
            }
        }

        [StringFormatMethod("format")]
        public void Fatal(string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage(format, args);
                Log.Fatal(format);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(format);
            }
        }

        [StringFormatMethod("format")]
        public void Fatal(Exception exception, string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage("{0}: {1}", format.F(args), exception.GetAllMessages());
                Log.Fatal(exception, format);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(exception.GetType().Name);
            }
        }

        /// <summary>
        /// Same flow as Fatal&lt;T&gt;, at error level.
        /// </summary>
        public void Error<T>(T message)
        {
            var exception = message as Exception;
            if (IsErrorEnabled)
            {
                PublishIfNotPublished();
                var messageStr = exception == null ? message.ToStringOrEmpty() : exception.GetAllMessages();
                var logMessage = GetPublishLogMessage("{0}", messageStr);
                Log.Error(logMessage);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(exception == null ? message.ToStringOrEmpty() : exception.GetType().Name);
            }
        }

        public void Error<T>(Exception exception, T message)
        {
            if (IsErrorEnabled)
            {
                PublishIfNotPublished();
                GetPublishLogMessage("{0}: {1}", message, exception.GetAllMessages());
                Log.Error(exception, message);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(exception.GetType().Name);
            }
        }

        /// <summary>
        /// As in Fatal(string, ...), the statistics key is the framed line when the level is
        /// enabled and the raw format string when it is not.
        /// </summary>
        [StringFormatMethod("format")]
        public void Error(string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage(format, args);
                Log.Error(format);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(format);
            }
        }

        [StringFormatMethod("format")]
        public void Error(Exception exception, string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage("{0}: {1}", format.F(args), exception.GetAllMessages());
                Log.Error(exception, format);
            }

            if (Context.I.LogManager.LogSettings.LogStatistics && StatisticsItem != null)
            {
                StatisticsItem.Error(exception.GetType().Name);
            }
        }

        /// <summary>
        /// Debug, Warn and Info write the same framed lines as Error and Fatal but record nothing
        /// in statistics.
        /// </summary>
        public void Debug<T>(T message)
        {
            if (IsDebugEnabled)
            {
                PublishIfNotPublished();
                var exception = message as Exception;
                var messageStr = exception == null ? message.ToStringOrEmpty() : exception.GetAllMessages();
                var logMessage = GetPublishLogMessage("{0}", messageStr);
                Log.Debug(logMessage);
            }
        }

        public void Debug<T>(Exception exception, T message)
        {
            if (IsDebugEnabled)
            {
                PublishIfNotPublished();
                GetPublishLogMessage("{0}: {1}", message, exception.GetAllMessages());
                Log.Debug(exception, message);
            }
        }

        [StringFormatMethod("format")]
        public void Debug(string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage(format, args);
                Log.Debug(format);
            }
        }

        [StringFormatMethod("format")]
        public void Debug(Exception exception, string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage("{0}: {1}", format.F(args), exception.GetAllMessages());
                Log.Debug(exception, format);
            }
        }

        public void Warn<T>(T message)
        {
            if (IsWarnEnabled)
            {
                PublishIfNotPublished();
                var exception = message as Exception;
                var messageStr = exception == null ? message.ToStringOrEmpty() : exception.GetAllMessages();
                var logMessage = GetPublishLogMessage("{0}", messageStr);
                Log.Warn(logMessage);
            }
        }

        public void Warn<T>(Exception exception, T message)
        {
            if (IsWarnEnabled)
            {
                PublishIfNotPublished();
                GetPublishLogMessage("{0}: {1}", message, exception.GetAllMessages());
                Log.Warn(exception, message);
            }
        }

        [StringFormatMethod("format")]
        public void Warn(string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage(format, args);
                Log.Warn(format);
            }
        }

        [StringFormatMethod("format")]
        public void Warn(Exception exception, string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage("{0}: {1}", format.F(args), exception.GetAllMessages());
                Log.Warn(exception, format);
            }
        }

        public void Info<T>(T message)
        {
            if (IsInfoEnabled)
            {
                PublishIfNotPublished();
                var exception = message as Exception;
                var messageStr = exception == null ? message.ToStringOrEmpty() : exception.GetAllMessages();
                var logMessage = GetPublishLogMessage("{0}", messageStr);
                Log.Info(logMessage);
            }
        }

        public void Info<T>(Exception exception, T message)
        {
            if (IsInfoEnabled)
            {
                PublishIfNotPublished();
                GetPublishLogMessage("{0}: {1}", message, exception.GetAllMessages());
                Log.Info(exception, message);
            }
        }

        [StringFormatMethod("format")]
        public void Info(string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage(format, args);
                Log.Info(format);
            }
        }

        [StringFormatMethod("format")]
        public void Info(Exception exception, string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
                PublishIfNotPublished();
                format = GetPublishLogMessage("{0}: {1}", format.F(args), exception.GetAllMessages());
                Log.Info(exception, format);
            }
        }

        #endregion

        /// <summary>
        /// Measures the operation's lifetime from construction; finish lines and statistics read
        /// it.
        /// </summary>
        private readonly Stopwatch _timer = new Stopwatch();
        const string ErrorReportMessage = "ERROR    ";
        const string FatalReportMessage = "FATAL    ";
        const string DebugReportMessage = "DEBUG    ";
        const string InfoReportMessage =  "INFO     ";
        const string WarnReportMessage =  "WARN     ";
        private static long _idCounter;       

        private readonly long _id;
        private readonly LogLevel _logLevel;
        private Func<ILog> _getLog;
        private ILog _log;
        private WeakReference<Operation> _parentOperation;
        /// <summary>
        /// An int rather than a bool so Interlocked.Exchange can set it; 1 means the first publish
        /// has happened.
        /// </summary>
        private int _startMessageLogged;
        /// <summary>
        /// Thread-static, so each thread has its own current operation, and nesting is tracked
        /// separately per thread.
        /// </summary>
        [ThreadStatic]
        private static Operation _currentOperation;
        private static ILog _sharedLog;

        /// <summary>
        /// Default formatter at startup; assigning null to Formatter does not bring this type back.
        /// </summary>
        private static OperationMessageFormatter _formatter = new TeamCityOperationMessageFormatter();
        private static global::Operations.Settings.OperationsSettings _settings = new global::Operations.Settings.OperationsSettings();
    }
    public class OperationMessageFormatter
    {
        public const char StartOpenString = '╔';
        public const char StartCloseString = '╗';
        public const char OneRowOpenString = '═';
        public const char OneRowCloseString = '═';
        public const char PublishOpenString = '╠';
        public const char PublishCloseString = '╣';
        public const char FinishOpenString = '╚';
        public const char FinishCloseString = '╝';


        public virtual string Start(string message)
        {
            return "╔ {0} ╗".F(message);
        }

        public virtual string OneRow(string message)
        {
            return "═ {0} ═".F(message);
        }

        public virtual string Publish(string message)
        {
            return "╠ {0} ╣".F(message);
        }

        public virtual string Finish(string message)
        {
            return "╚ {0} ╝".F(message);
        }

        /// <summary>
        /// Returns the message unchanged; owner is not used here.
        /// </summary>
        public virtual string GetMessage([NotNull] object owner, string message)
        {
            return message;
        }

        /// <summary>
        /// Asks the log manager for the log of the owner's runtime type, not its declared type.
        /// </summary>
        public virtual ILog GetLog([NotNull] object owner)
        {
            return Context.I.LogManager.GetLog(owner.GetType());
        }
    }
}
