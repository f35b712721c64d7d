/*
 * Five-level logging contract in which each level has the same four entry points: a message of any
 * type, that message with an exception, a format string with arguments, and that format with an
 * exception. The IsXxxEnabled properties let a caller skip building a costly message when that
 * level would not be written.
 */
using System;
using JetBrains.Annotations;

namespace VALSAFEN.Client.Core.Logging
{
    public interface ILog
    {
        void Debug<T>(T message);
        void Debug<T>(Exception exception, T message);

        /// <summary>
        /// StringFormatMethod from JetBrains.Annotations marks format as a composite format string,
        /// so the analyzer can check its placeholders against args.
        /// </summary>
        [StringFormatMethod("format")]
        void Debug(string format, params object[] args);

        [StringFormatMethod("format")]
        void Debug(Exception exception, string format, params object[] args);

        void Info<T>(T message);
        void Info<T>(Exception exception, T message);

        [StringFormatMethod("format")]
        void Info(string format, params object[] args);

        [StringFormatMethod("format")]
        void Info(Exception exception, string format, params object[] args);

        void Warn<T>(T message);
        void Warn<T>(Exception exception, T message);

        [StringFormatMethod("format")]
        void Warn(string format, params object[] args);

        [StringFormatMethod("format")]
        void Warn(Exception exception, string format, params object[] args);

        void Error<T>(T message);
        void Error<T>(Exception exception, T message);

        [StringFormatMethod("format")]
        void Error(string format, params object[] args);

        [StringFormatMethod("format")]
        void Error(Exception exception, string format, params object[] args);

        void Fatal<T>(T message);
        void Fatal<T>(Exception exception, T message);

        [StringFormatMethod("format")]
        void Fatal(string format, params object[] args);

        [StringFormatMethod("format")]
        void Fatal(Exception exception, string format, params object[] args);

        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }
    }
}
