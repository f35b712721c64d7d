/*
 * Extension methods that publish messages through the shared event aggregator and create Operation
 * scopes tied to any owner object or log. When no log is passed, the object overloads get one from
 * OperationBase.Formatter using the owner. Formatter also builds the operation text from the owner
 * and a message or the calling method's name. The Action and Func overloads run the delegate
 * inside a disposed Operation, log any exception through it and rethrow.
 */
using System;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using JetBrains.Annotations;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Operations
{
    public static class ToolsExt
    {
        /// <summary>
        /// Caliburn.Micro's PublishOnUIThread hands the message to subscribers on the UI thread,
        /// not the caller's.
        /// </summary>
        public static void PublishOnUiThread(this object message)
        {
            Context.I.LogManager.EventAggregator.PublishOnUIThread(message);
        }

        public static void PublishOnCurrentThread(this object message)
        {
            Context.I.LogManager.EventAggregator.PublishOnCurrentThread(message);
        }

        /// <summary>
        /// The caller owns the returned Operation and should dispose it, typically in a using
        /// block, to end the scope.
        /// </summary>
        [NotNull]
        public static Operation Operation(
            [NotNull] this object owner,
            string message,
            OperationBase.ReportLogModes reportLogMode = OperationBase.ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Info,
            ILog log = null, OperationBase parent = null)
        {
            // An explicit log wins, and only a null log falls back to the one Formatter derives
            // from the owner.
            log = log ?? OperationBase.Formatter.GetLog(owner);
            return new Operation(OperationBase.Formatter.GetMessage(owner, message), reportLogMode, logLevel, log, false, parent);
        }

        /// <summary>
        /// CallerMemberName fills methodName with the calling member's name, so the operation text
        /// names the method with no literal string.
        /// </summary>
        [NotNull]
        public static Operation OperationMethod(
            [NotNull] this object owner,
            [CallerMemberName] string methodName = null,
            OperationBase.ReportLogModes reportLogMode = OperationBase.ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Info,
            ILog log = null,
            OperationBase parent = null)
        {
            log = log ?? OperationBase.Formatter.GetLog(owner);
            return new Operation(OperationBase.Formatter.GetMessage(owner, methodName), reportLogMode, logLevel, log, false, parent);
        }

        public static void OperationMethod(
            [NotNull] this object owner,
            [NotNull] Action operation,
            [CallerMemberName] string methodName = null,
            ILog log = null,
            OperationBase parent = null)
        {
            log = log ?? OperationBase.Formatter.GetLog(owner);
            // Unlike the overloads that return an Operation, this one always uses StartAndFinish
            // and LogLevel.All, whatever the caller would want.
            using (var op = new Operation(OperationBase.Formatter.GetMessage(owner, methodName), OperationBase.ReportLogModes.StartAndFinish, LogLevel.All, log, false, parent))
            {
                try
                {
                    operation();
                }
                catch (Exception e)
                {
                    op.LogError(e, "Error during '{0}'".F(operation));
                    // A bare throw rethrows the original exception with its stack trace after it
                    // has been logged on the operation.
                    throw;
                }
            }
        }

        public static T OperationMethod<T>(
            [NotNull] this object owner,
            [NotNull] Func<T> operation,
            [CallerMemberName] string methodName = null,
            ILog log = null,
            OperationBase parent = null)
        {
            log = log ?? OperationBase.Formatter.GetLog(owner);
            using (var op = new Operation(OperationBase.Formatter.GetMessage(owner, methodName), OperationBase.ReportLogModes.StartAndFinish, LogLevel.All, log, false, parent))
            {
                try
                {
                    // Returning from inside the using still disposes op before the value reaches
                    // the caller.
                    return operation();
                }
                catch (Exception e)
                {
                    op.LogError(e, "Error during '{0}'".F(operation));
                    throw;
                }
            }
        }

        /// <summary>
        /// The ILog overloads use the log both as the message owner and as the target log, and they
        /// never set a parent operation.
        /// </summary>
        [NotNull]
        public static Operation Operation(
            [NotNull] this ILog owner,
            string message,
            OperationBase.ReportLogModes reportLogMode = OperationBase.ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Info)
        {
            message = OperationBase.Formatter.GetMessage(owner, message);
            return new Operation(message, reportLogMode, logLevel, owner, false, null);
        }

        [NotNull]
        public static Operation OperationMethod(
            [NotNull] this ILog owner,
            [CallerMemberName] string methodName = null,
            OperationBase.ReportLogModes reportLogMode = OperationBase.ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Info)
        {
            return new Operation(OperationBase.Formatter.GetMessage(owner, methodName), reportLogMode, logLevel, owner, false, null);
        }
    }
}
