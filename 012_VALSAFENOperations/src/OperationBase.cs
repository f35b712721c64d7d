/*
 * Tracks one logged operation, giving it a process-wide id, a stopwatch started at construction
 * and an optional weakly held parent. Publish writes a start line at most once and throttled
 * progress lines, and Dispose writes a finish line. Which of these appear depends on the
 * ReportLogMode flags, and each line also goes to the console when ReportToConsole is set.
 * SubOperation wraps a delegate in start, error and done lines through the LogX methods. Derived
 * classes hook OnPublished, which runs after each publish that passes the throttle and at the end
 * of Dispose.
 */
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using Operations.Logger;
using VALSAFEN.SharedEverywhere.Exstensions;

namespace Operations
{
    public abstract class OperationBase : IDisposable
    {
        /// <summary>
        /// Chooses the reportLogMode check that LogSubOperation applies. Error has no such check.
        /// </summary>
        public enum SubOperationSteps
        {
            Started,
            Finished,
            Error
        }

        /// <summary>
        /// Milliseconds that must pass between publish lines unless the call is forced or the call
        /// count is exceeded.
        /// </summary>
        private const int MinPublishInterval = 1000;

        /// <summary>
        /// Shared by all instances and incremented atomically, so ids start at 1 and are unique
        /// within the process.
        /// </summary>
        private static long _idCounter;
        private readonly long _id;
        /// <summary>
        /// A weak reference does not keep the parent alive. Once the parent is collected, the chain
        /// description stops there.
        /// </summary>
        private WeakReference<OperationBase> _parentOperation;

        /// <summary>
        /// The parent is set and the stopwatch started before the optional Publish, so the start
        /// line already shows the chain. When delayedPublish is false, Publish and the virtual
        /// OnPublished run before any derived constructor body. Derived state set there is
        /// therefore not yet visible.
        /// </summary>
        protected OperationBase(
            string message,
            ReportLogModes reportLogMode,
            LogLevel logLevel = LogLevel.Informative,
            ILog? log = null,
            bool delayedPublish = false,
            OperationBase? parent = null)
        {
            if (parent != null)
                SetParentOperation(parent);

            Message = message;
            _logLevel = logLevel;
            _id = GetNextId();
            ReportLogMode = reportLogMode;
            _log = log ?? SharedLog;
            _timer.Start();

            if (!delayedPublish)
                Publish();
        }

        /// <summary>
        /// Same as the other constructor, except the log is deferred. The factory is called on the
        /// first Log access, not here.
        /// </summary>
        protected OperationBase(
            string message,
            ReportLogModes reportLogMode,
            LogLevel logLevel = LogLevel.Informative,
            Func<ILog>? getLog = null,
            bool delayedPublish = false,
            OperationBase? parent = null)
        {
            if (parent != null)
                SetParentOperation(parent);

            Message = message;
            _logLevel = logLevel;
            _getLog = getLog;
            _id = GetNextId();
            ReportLogMode = reportLogMode;
            _timer.Start();

            if (!delayedPublish)
                Publish();
        }

        public long Id => _id;

        public long CurrentCount { get; set; }

        public long TotalCount { get; set; }

        public ReportLogModes ReportLogMode { set; get; }

        /// <summary>
        /// Dispose sets this to OperationCompleted.
        /// </summary>
        public OperationTypes State { set; get; }

        /// <summary>
        /// Static, so it turns console output on or off for every operation at once.
        /// </summary>
        public static bool ReportToConsole { get; set; }

        /// <summary>
        /// Starts as DateTime.MinValue, so the first Publish always passes the interval test.
        /// </summary>
        private DateTime _lastPublishTime;
        /// <summary>
        /// Counts Publish calls since the last one that passed the throttle.
        /// </summary>
        private long _publishCalls;

        private ILog? _log;

        private static ILog SharedLog => _sharedLog ??= Context.I.LogManager.GetLog<OperationBase>();

        private static ILog? _sharedLog;
        /// <summary>
        /// Zero until the start line has been written. Interlocked.Exchange flips it to 1 exactly
        /// once, even when threads race.
        /// </summary>
        private int _startMessageLogged;
        private readonly LogLevel _logLevel;
        private Func<ILog?>? _getLog;

        /// <summary>
        /// Order of preference: an explicit log, then a single call to the factory, which is
        /// dropped afterwards, then the shared log. A factory that returns null also falls back to
        /// the shared log.
        /// </summary>
        protected ILog? Log
        {
            get
            {
                if (_log != null) return _log;

                if (_getLog != null)
                {
                    _log = _getLog();
                    _getLog = null;
                }

                return _log ??= SharedLog;
            }
        }

        public string? Message { get; set; }

        public LogLevel LogLevel => _logLevel;


        private readonly Stopwatch _timer = new Stopwatch();

        /// <summary>
        /// With the default of 50, the 51st Publish since the last reset passes even when it comes
        /// within one second.
        /// </summary>
        private int _forcePublishQuantity = 50;

        protected int ForcePublishQuantity
        {
            set => _forcePublishQuantity = value;
            get => _forcePublishQuantity;
        }

        /// <summary>
        /// Walks the weak parent links upward and prepends each id, so the root comes first. For
        /// example, id 7 with parent 5, whose parent is 2, gives "[7] &lt;&lt; [2][5]". If the
        /// first parent is already collected, the result is "[7] &lt;&lt; ".
        /// </summary>
        protected string OperationsChainDescription
        {
            get
            {
                var operationsChain = string.Concat("[", _id, "]");

                var currentOperationLink = _parentOperation;

                if (currentOperationLink != null)
                {
                    string parentChain = null;

                    while (currentOperationLink != null && currentOperationLink.TryGetTarget(out var parentOperation))
                    {
                        parentChain = string.Concat("[", parentOperation.Id, "]", parentChain);
                        currentOperationLink = parentOperation._parentOperation;
                    }

                    operationsChain += " << " + parentChain;
                }

                return operationsChain;
            }
        }

        /// <summary>
        /// OnPublished runs even when no finish line is written, so derived hooks always get a last
        /// call.
        /// </summary>
        public virtual void Dispose()
        {
            State = OperationTypes.OperationCompleted;

            if (ReportLogMode.HasFlag(ReportLogModes.Finish))
            {
                var message = GetFinishLogMessage();

                Log.Write(_logLevel, message);
                Report("FINISH   ", message);
            }

            OnPublished();
        }

        /// <summary>
        /// Joins the caller's text with the exception's messages and formats the result with args.
        /// It gets the same publish prefix, chain and elapsed suffix as other lines and goes to the
        /// console before the log.
        /// </summary>
        [StringFormatMethod("format")]
        public void LogError(Exception exception, string message, params object[] args)
        {
            message = GetPublishLogMessage("{0}: {1}".F(message, exception.GetAllMessages().EscapeBraces()), args);

            Report("ERROR    ", message);
            Log.Error(exception, message);
        }

        public void LogError(Exception exception)
        {
            LogError(exception, exception.Message.EscapeBraces());
        }

        [StringFormatMethod("format")]
        public void LogError(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);

            Report("ERROR    ", message);
            Log.Error(message);
        }

        [StringFormatMethod("format")]
        public void LogDebug(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);

            Report("DEBUG    ", message);
            Log.Debug(message);
        }

        [StringFormatMethod("format")]
        public void LogWarn(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);

            Report("WARN     ", message);
            Log.Warn(message);
        }

        [StringFormatMethod("format")]
        public void LogInfo(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);

            Report("INFO     ", message);
            Log.Info(message);
        }

        /// <summary>
        /// Each tag passed in is padded to nine characters, so console messages line up.
        /// </summary>
        protected virtual void Report(string messageType, string message)
        {
            if (ReportToConsole)
                Console.WriteLine(messageType + ": " + message);
        }

        /// <summary>
        /// Maps logLevel to one of the LogX methods, and Progress writes nothing. Values outside
        /// the enum throw ArgumentOutOfRangeException. The Started and Finished steps first return
        /// early, depending on reportLogMode.
        /// </summary>
        private void LogSubOperation(
            string message,
            SubOperationSteps subOperationStep,
            ReportLogModes reportLogMode,
            LogLevel logLevel = LogLevel.Informative,
            Exception ex = null)
        {
            message = message.EscapeBraces();

            switch (subOperationStep)
            {
                case SubOperationSteps.Started:
                    if (reportLogMode.In(ReportLogModes.Start, ReportLogModes.StartAndFinish) == false) return;
                    switch (logLevel)
                    {
                        case LogLevel.Errors:
                        case LogLevel.Critical:
                            // For error levels, trailing CR/LF is trimmed. If an exception is
                            // given, the overload that appends its messages is used.
                            if (ex == null) LogError(message.TrimEnd('\r', '\n'));
                            else LogError(ex, message.TrimEnd('\r', '\n'));
                            break;
                        case LogLevel.Warnings:
                            LogWarn(message);
                            break;
                        case LogLevel.Informative:
                            LogInfo(message);
                            break;
                        case LogLevel.Verbose:
                            LogDebug(message);
                            break;
                        case LogLevel.Progress:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
                    }

                    break;
                case SubOperationSteps.Finished:
                    if (reportLogMode.In(ReportLogModes.Finish, ReportLogModes.StartAndFinish) == false) return;
                    switch (logLevel)
                    {
                        case LogLevel.Errors:
                        case LogLevel.Critical:
                            if (ex == null) LogError(message.TrimEnd('\r', '\n'));
                            else LogError(ex, message.TrimEnd('\r', '\n'));
                            break;
                        case LogLevel.Warnings:
                            LogWarn(message);
                            break;
                        case LogLevel.Informative:
                            LogInfo(message);
                            break;
                        case LogLevel.Verbose:
                            LogDebug(message);
                            break;
                        case LogLevel.Progress:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
                    }

                    break;
                // The SubOperation callers reach this step only from their catch block, always
                // with the caught exception and LogLevel.Errors.
                case SubOperationSteps.Error:
                default:
                    switch (logLevel)
                    {
                        case LogLevel.Errors:
                        case LogLevel.Critical:
                            LogError(ex, message.TrimEnd('\r', '\n'));
                            break;
                        case LogLevel.Warnings:
                            LogWarn(message);
                            break;
                        case LogLevel.Informative:
                            LogInfo(message);
                            break;
                        case LogLevel.Verbose:
                            LogDebug(message);
                            break;
                        case LogLevel.Progress:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
                    }

                    break;
            }
        }

        /// <summary>
        /// Writes a start line, runs the action, and writes an error line on failure before
        /// rethrowing with the original stack. The finally block writes "done" even after a
        /// failure, so a failed step logs both an error line and a done line.
        /// </summary>
        public void SubOperation(
            [NotNull] string operationName,
            [NotNull] [InstantHandle] Action operation,
            ReportLogModes reportLogMode = ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Informative)
        {
            operationName = operationName.EscapeBraces();

            try
            {
                LogSubOperation(operationName, SubOperationSteps.Started, reportLogMode, logLevel);

                operation();
            }
            catch (Exception ex)
            {
                LogSubOperation($"Error during '{operationName}'", SubOperationSteps.Error, reportLogMode, LogLevel.Errors, ex);
                throw;
            }
            finally
            {
                LogSubOperation($"{operationName} done", SubOperationSteps.Finished, reportLogMode, logLevel);
            }
        }

        /// <summary>
        /// Same flow as the Action overload. The finally block runs after the result is computed
        /// and before it is returned.
        /// </summary>
        public T SubOperation<T>(
            [NotNull] string operationName,
            [NotNull] [InstantHandle] Func<T> operation,
            ReportLogModes reportLogMode = ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Informative)
        {
            operationName = operationName.EscapeBraces();

            try
            {
                LogSubOperation(operationName, SubOperationSteps.Started, reportLogMode, logLevel);

                return operation();
            }
            catch (Exception ex)
            {
                LogSubOperation($"Error during '{operationName}'", SubOperationSteps.Error, reportLogMode, LogLevel.Errors, ex);
                throw;
            }
            finally
            {
                LogSubOperation($"{operationName} done", SubOperationSteps.Finished, reportLogMode, logLevel);
            }
        }

        /// <summary>
        /// Can be called again later to re-parent. Only a weak link is kept.
        /// </summary>
        public void SetParentOperation([NotNull] OperationBase parentOperation)
        {
            _parentOperation = new WeakReference<OperationBase>(parentOperation);
        }

        /// <summary>
        /// The start line is written once per instance, and only when the Start flag is set. A line
        /// then passes the throttle when it is forced, when more than ForcePublishQuantity calls
        /// have built up, or when more than a second has passed. Math.Abs also lets the line
        /// through after the clock is set back. The publish line is skipped on the call that wrote
        /// the start line, so that call does not write two lines. The counter resets and
        /// OnPublished runs whenever the throttle passes.
        /// </summary>
        public void Publish(bool force = false)
        {
            var needLogStartMessage = ReportLogMode.HasFlag(ReportLogModes.Start) && Interlocked.Exchange(ref _startMessageLogged, 1) == 0;

            if (needLogStartMessage)
            {
                var message = GetStartLogMessage();

                Log?.Write(_logLevel, message);
                Report("START    ", message);
            }

            var counter = Interlocked.Increment(ref _publishCalls);

            if (counter > ForcePublishQuantity || force || Math.Abs((DateTime.Now - _lastPublishTime).TotalMilliseconds) > MinPublishInterval)
            {
                _lastPublishTime = DateTime.Now;

                if (needLogStartMessage == false && ReportLogMode.HasFlag(ReportLogModes.Publish))
                {
                    var message = GetPublishLogMessage();

                    Log?.Write(_logLevel, message);
                    Report("PUBLISH  ", message);
                }

                Interlocked.Exchange(ref _publishCalls, 0);
                OnPublished();
            }
        }

        /// <summary>
        /// Static and shared by all operations. Assigning null installs a plain
        /// OperationMessageFormatter, and the initial value is the TeamCity formatter.
        /// </summary>
        public static OperationMessageFormatter Formatter
        {
            get => _formatter;
            set => _formatter = value ?? new OperationMessageFormatter();
        }

        /// <summary>
        /// Uses the Finish form when a start line was also configured. Otherwise it uses a single
        /// OneRow line, because no start line precedes it.
        /// </summary>
        protected virtual string GetFinishLogMessage()
        {
            string message = GetMessage().EscapeBraces();

            return ReportLogMode.HasFlag(ReportLogModes.Start)
                ? Formatter.Finish(message) + " " + OperationsChainDescription + " " + GetElapsed()
                : Formatter.OneRow(message) + " " + OperationsChainDescription + " " + GetElapsed();
        }

        private string GetMessage()
        {
            return GetMessageInternal();
        }

        /// <summary>
        /// Derived classes can override this to build the text when each line is written, not from
        /// the stored Message.
        /// </summary>
        protected virtual string GetMessageInternal()
        {
            return Message;
        }

        private string GetPublishLogMessage()
        {
            string message = GetMessage().EscapeBraces();

            return Formatter.Publish(message) + " " + OperationsChainDescription + " " + GetElapsed();
        }

        /// <summary>
        /// Applies args to customMessage through F, then adds the same chain and elapsed suffix as
        /// the other lines.
        /// </summary>
        public string GetPublishLogMessage(string customMessage, params object[] args)
        {
            string message = customMessage.F(args).EscapeBraces();

            return Formatter.Publish(message) + " " + OperationsChainDescription + " " + GetElapsed();
        }

        private string GetStartLogMessage()
        {
            string message = GetMessage().EscapeBraces();

            // This line has no elapsed time, because the stopwatch has only just started.
            return ReportLogMode.HasFlag(ReportLogModes.Finish)
                ? Formatter.Start(message) + " " + OperationsChainDescription
                : Formatter.OneRow(message) + " " + OperationsChainDescription;
        }

        /// <summary>
        /// The format widens as time grows: 42.5 s gives "42.500", 3 min 7.25 s gives "03:07.2",
        /// and 1 h 5 min 9 s gives "1:05:09".
        /// </summary>
        private string GetElapsed()
        {
            var elapsed = _timer.Elapsed;

            return elapsed.TotalMinutes < 1
                ? _timer.Elapsed.ToString(@"ss\.fff")
                : elapsed.TotalHours < 1
                    ? _timer.Elapsed.ToString(@"mm\:ss\.f")
                    : _timer.Elapsed.ToString(@"h\:mm\:ss");
        }

        private long GetNextId()
        {
            return Interlocked.Increment(ref _idCounter);
        }

        private static OperationMessageFormatter _formatter = new TeamCityOperationMessageFormatter();

        /// <summary>
        /// Empty hook. It is called from Publish after the throttle passes and at the end of
        /// Dispose, and from the base constructor when publishing is not delayed.
        /// </summary>
        protected virtual void OnPublished()
        {
        }
    }
}
