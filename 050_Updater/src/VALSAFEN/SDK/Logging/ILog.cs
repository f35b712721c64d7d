/*
 * Declares a logging contract with four overload shapes for each severity: a generic message, a
 * generic message with an exception, a format string with arguments, and a format string with
 * arguments and an exception. It also has one flag per severity telling whether that severity is
 * enabled.
 */
namespace VALSAFEN.SDK.Logging
{
    using System;

    internal interface ILog
    {
        /// <summary>
        /// The generic overloads take any message object, not only strings.
        /// </summary>
        void Debug<T>(T message);

        void Debug<T>(Exception exception, T message);

        /// <summary>
        /// params lets callers pass any number of format arguments, including none.
        /// </summary>
        void Debug(string format, params object[] args);

        void Debug(Exception exception, string format, params object[] args);

        void Info<T>(T message);

        void Info<T>(Exception exception, T message);

        void Info(string format, params object[] args);

        void Info(Exception exception, string format, params object[] args);

        void Warn<T>(T message);

        void Warn<T>(Exception exception, T message);

        void Warn(string format, params object[] args);

        void Warn(Exception exception, string format, params object[] args);

        void Error<T>(T message);

        void Error<T>(Exception exception, T message);

        void Error(string format, params object[] args);

        void Error(Exception exception, string format, params object[] args);

        void Fatal<T>(T message);

        void Fatal<T>(Exception exception, T message);

        void Fatal(string format, params object[] args);

        void Fatal(Exception exception, string format, params object[] args);

        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }
    }
}
