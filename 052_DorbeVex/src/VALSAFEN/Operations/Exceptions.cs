using System;
using System.Runtime.CompilerServices;

using JetBrains.Annotations;

using VALSAFEN.SharedContext;
using Operations.Logger;

namespace Operations
{
    public static class OperationExt
    {
        /// <summary>
        /// Returns the operation without disposing it; the caller owns it and must dispose it to
        /// get the finish report.
        /// </summary>
        [NotNull]
        public static Operation Operation ([NotNull] this object obj, [NotNull] [InstantHandle] string @do, long howLong = 0, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            log = getLog(obj, log);
            var op = new Operation(Operations.Operation.Formatter.GetMessage(obj, @do), howLong, t, logLevel, log, autoDispose);
            return op;
        }
        [NotNull]
        public static Operation Operation ([NotNull] this object obj, long howLong = 0, [CallerMemberName] string @do = null, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false, params object[] args)
        {
            // With no name given, CallerMemberName fills @do with the calling member, so the
            // operation is labelled by where it started; the arguments, if any, follow the name.
            if (args != null && args.Length > 0)
                @do += " (" + string.Join(", ", args) + ")";
            var operation = Operation(obj, @do, howLong, t, logLevel, log, autoDispose);
            return operation;
        }

        public static void Operation ([NotNull] this object obj, [NotNull] [InstantHandle] Action @try, long howLong = 0, [CallerMemberName] string @do = null, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            Operation(obj, @do, @try, howLong, t, logLevel, log, autoDispose);
        }
        public static void Operation ([NotNull] this object obj, [NotNull] [InstantHandle] string @do, [NotNull] [InstantHandle] Action @try, long howLong = 0, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            log = getLog(obj, log);
            using (var op = new Operation(Operations.Operation.Formatter.GetMessage(obj, @do), howLong, t, LogLevel.Debug, log, autoDispose))
            {
                try
                {
                    @try();
                }
                catch (Exception ex)
                {
                    // The failure is recorded with the delegate as context, then rethrown
                    // unchanged by the bare throw so the original stack trace survives; the using
                    // block still disposes the operation afterwards.
                    op.Error(ex, StringExtensions.F(nameof(@try) + "={0}", @try));
                    throw;
                }
            }
        }
        public static T Operation<T> ([NotNull] this object obj, [NotNull] [InstantHandle] string @do, [NotNull] [InstantHandle] Func<T> @try, long howLong = 0, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            log = getLog(obj, log);
            using (var op = new Operation(Operations.Operation.Formatter.GetMessage(obj, @do), howLong, t, logLevel, log, autoDispose))
            {
                try
                {
                    // Returning inside try still runs Dispose on the way out, so the finish report
                    // follows the value being produced.
                    return @try();
                }
                catch (Exception ex)
                {
                    op.Error(ex, StringExtensions.F(nameof(@try) + "={0}", @try));
                    throw;
                }
            }
        }

        public static T Operation<T> ([NotNull] this object obj, [NotNull] [InstantHandle] Func<T> @try, long howLong = 0, [CallerMemberName] string @do = null, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            var temp = Operation(obj, @do, @try, howLong, t, logLevel, log, autoDispose);
            return temp;
        }

        public static void Operation([NotNull] this object obj, [NotNull][InstantHandle] Action<Operation> @do, long howLong = 0, [CallerMemberName][CanBeNull] string @do2 = null, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            Operation(obj, @do2, @do, howLong, t, logLevel, log, autoDispose);
        }
        public static void Operation ([NotNull] this object obj, [NotNull] [InstantHandle] string @do, [NotNull] [InstantHandle] Action<Operation> @try, long howLong = 0, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            log = getLog(obj, log);
            // The Action overloads always pass LogLevel.Debug and ignore the logLevel argument; the
            // Func overloads pass logLevel through.
            using (var op = new Operation(Operations.Operation.Formatter.GetMessage(obj, @do), howLong, t, LogLevel.Debug, log, autoDispose))
            {
                try
                {
                    @try(op);
                }
                catch (Exception ex)
                {
                    op.Error(ex, StringExtensions.F(nameof(@try) + "={0}", @try));
                    throw;
                }
            }
        }
        public static T Operation<T> ([NotNull] this object obj, [NotNull] string @do, [InstantHandle] [NotNull] Func<Operation, T> @try, long howLong = 0, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            log = getLog(obj, log);
            using (var op = new Operation(Operations.Operation.Formatter.GetMessage(obj, @do), howLong, t, logLevel, log, autoDispose))
            {
                try
                {
                    // The running operation is handed to the delegate so it can report rows or
                    // publish progress under the same scope.
                    return @try(op);
                }
                catch (Exception ex)
                {
                    op.Error(ex, StringExtensions.F(nameof(@try) + "={0}", @try));
                    throw;
                }
            }
        }

        public static T Operation<T> ([NotNull] this object obj, [NotNull] [InstantHandle] Func<Operation, T> @do, long howLong = 0, [CallerMemberName] string @do2 = null, ReportLogModes t = ReportLogModes.OnDebug | ReportLogModes.OnFinish, LogLevel logLevel = LogLevel.Info, [CanBeNull] ILog log = null, bool autoDispose = false)
        {
            var temp = Operation(obj, @do2, @do, howLong, t, logLevel, log, autoDispose);
            return temp;
        }
        /// <summary>
        /// Records the exception as the operation's error and hands it back, so that the caller can
        /// write <c>throw operation.ErrorEx(ex)</c>.
        /// </summary>
        public static TException ErrorEx<TException> ([NotNull] this Operation operation, [NotNull] TException exception) where TException : Exception
        {
            operation.Error(exception, exception.Message);
            return exception;
        }

        private static ILog getLog ([NotNull] this object obj, [CanBeNull] ILog log)
        {
            var op = obj as Operation;
            var logged = obj as ILogged;

            // When an Operation is the target, it becomes Operation.Current before the log is
            // picked, so nested operations started from it see it as current.
            if (op != null)
                Operations.Operation.Current = op;

            // Log choice order: an explicit log wins, then the object's own ILogged.Log, then the
            // log that Operation.Settings gives for the object.
            return log ?? logged?.Log ?? Operations.Operation.Settings.GetLog(obj);
        }
    }

#if OPERATION_MESSAGE_FORMATTER_052 // the same class stands in 012 Operation.cs (fuller); built once from there
    /// <summary>
    /// Override the virtual members and assign the instance to Operation.Formatter to change
    /// message text or where logs go.
    /// </summary>
    public class OperationMessageFormatter
    {
        public virtual string Start ([NotNull] string did)
        {
            // Each message is the method name, a space and the operation text, for example "Start
            // Load" for "Load".
            string what = StringExtensions.F(nameof(Start) + " {0}", did);
            return what;
        }
        public virtual string OneRow ([NotNull] string did)
        {
            string what = StringExtensions.F(nameof(OneRow) + " {0}", did);
            return what;
        }
        public virtual string Publish ([NotNull] string did)
        {
            string what = StringExtensions.F(nameof(Publish) + " {0}", did);
            return what;
        }
        public virtual string Finish ([NotNull] string did)
        {
            string what = StringExtensions.F(nameof(Finish) + " {0}", did);
            return what;
        }

        /// <summary>
        /// Returns the operation text unchanged; the sender is passed so overrides can add context.
        /// </summary>
        public virtual string GetMessage ([NotNull] object sender, string did)
        {
            string what = did;
            return what;
        }
        public virtual ILog GetLog([NotNull] object sender)
        {
            // Logs are keyed by the runtime type of the sender, so subclasses get their own log.
            var log = Context.I.LogManager.GetLog(sender.GetType());
            return log;
        }
    }
#endif
}
