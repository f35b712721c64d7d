/*
 * Logging contract with five severity levels, each offering four overloads: a plain message of any
 * type, that message with an exception, a format string with arguments, and that format with an
 * exception. The Is…Enabled properties let callers skip building costly messages for levels that
 * would not be written.
 */
using System;

namespace VALSAFEN.Client.Core.Logging
{
    public interface ILog
    {
        /// <summary>
        /// The message is turned into text through its ToString.
        /// </summary>
        void Debug<T>(T message);

        void Debug<T>(Exception exception, T message);

        /// <summary>
        /// The JetBrains annotation lets code analysis check the format placeholders against args.
        /// </summary>
        [JetBrains.Annotations.StringFormatMethod("format")]
        void Debug(
            string format, 
            params object[] args);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Debug(Exception exception, 
            string format, 
            params object[] args);

        void Info<T>(T message);

        void Info<T>(Exception exception, T message);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Info(
            string format, 
            params object[] args);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Info(Exception exception, 
            string format, 
            params object[] args);

        void Warn<T>(T message);

        void Warn<T>(Exception exception, T message);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Warn(
            string format, 
            params object[] args);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Warn(Exception exception,
            string format, params object[] args);

        void Error<T>(T message);

        void Error<T>(Exception exception, T message);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Error(
            string format, 
            params object[] args);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Error(Exception exception, 
            string format, 
            params object[] args);

        void Fatal<T>(T message);

        void Fatal<T>(Exception exception, T message);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Fatal(
            string format, 
            params object[] args);

        [JetBrains.Annotations.StringFormatMethod("format")]
        void Fatal(Exception exception, 
            string format, 
            params object[] args);

        /// <summary>
        /// Lets a caller test a level before doing work to build its message.
        /// </summary>
        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }
    }
}
