/*
 * Declares a logger with five severity levels. Each level has a plain message, a message with an
 * exception, and format-string forms with or without an exception. Per-level flags let callers
 * check whether a level is on before building costly messages.
 */
namespace VALSAFEN.SharedContext.Logging
{
    using System;
    using JetBrains.Annotations;

    public interface ILog
    {
        #region log output

        /// <summary>
        /// The generic message overloads accept any value; the file logger in this document renders
        /// it with ToString.
        /// </summary>
        void Debug<T>(T message);

        void Debug<T>(Exception exception, T message);

        /// <summary>
        /// StringFormatMethod tells JetBrains code analysis that format is a composite format
        /// string to be checked against args.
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
        
        #endregion

        /// <summary>
        /// Lets callers skip building a message for a level that would not be written.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
    }
}
