using System;
using JetBrains.Annotations;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.SharedContext.Logging
{
    /// <summary>
    /// Each level includes the bits of every more severe level, so testing a level's bit is true at
    /// that level and at every more verbose one. For example, Warn is 0x4|0x2|0x1 = 0x7 and Debug
    /// is 0x1F.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        None = 0,
        Fatal = 0x1,
        Error = 0x2 | Fatal,
        Warn = 0x4 | Error,
        Info = 0x8 | Warn,
        Debug = 0x10 | Info,//Debug messages + all above messages
        /// <summary>
        /// Full is the same value as Debug, so it enables every level.
        /// </summary>
        Full = Debug,
    }

    /// <summary>
    /// Logging contract used throughout; each level has a plain-message form, an exception form,
    /// and format-string forms that take String.Format-style arguments.
    /// </summary>
    public interface ILog
    {
        #region Non-formatters

        /// <summary>
        /// Logs a message object with the <c>DEBUG</c> level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        void Debug<T>(T message);

        /// <summary>
        /// Logs a message object with the <c>DEBUG</c> level including
        /// the stack trace of the <see cref="System.Exception"/> passed
        /// as a parameter.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        void Debug<T>(Exception exception, T message);

        /// <summary>
        /// Logs a message object with the <c>INFO</c> level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        void Info<T>(T message);

        /// <summary>
        /// Logs a message object with the <c>INFO</c> level including
        /// the stack trace of the <see cref="System.Exception"/> passed
        /// as a parameter.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        void Info<T>(Exception exception, T message);

        /// <summary>
        /// Logs a message object with the <c>WARN</c> level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        void Warn<T>(T message);

        /// <summary>
        /// Logs a message object with the <c>WARN</c> level including
        /// the stack trace of the <see cref="System.Exception"/> passed
        /// as a parameter.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        void Warn<T>(Exception exception, T message);

        /// <summary>
        /// Logs a message object with the <c>ERROR</c> level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        void Error<T>(T message);

        /// <summary>
        /// Logs a message object with the <c>ERROR</c> level including
        /// the stack trace of the <see cref="System.Exception"/> passed
        /// as a parameter.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        void Error<T>(Exception exception, T message);

        /// <summary>
        /// Logs a message object with the <c>FATAL</c> level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        void Fatal<T>(T message);

		/// <summary>
		/// Logs a message object with the <c>FATAL</c> level including
		/// the stack trace of the <see cref="System.Exception"/> passed
		/// as a parameter.
		/// </summary>
		/// <param name="message">The message object to log.</param>
		/// <param name="exception">The exception to log, including its stack trace.</param>
        void Fatal<T>(Exception exception, T message);

        #endregion

        #region Formatters

        /// <summary>
        /// Logs a formatted message string with the <c>DEBUG</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Debug(string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>DEBUG</c> level.
        /// </summary>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Debug(Exception exception, string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>INFO</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Info(string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>INFO</c> level.
        /// </summary>
		/// <param name="exception">The exception to log, including its stack trace.</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Info(Exception exception, string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>WARN</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Warn(string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>WARN</c> level.
        /// </summary>
		/// <param name="exception">The exception to log, including its stack trace.</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Warn(Exception exception, string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>ERROR</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Error(string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>ERROR</c> level.
        /// </summary>
		/// <param name="exception">The exception to log, including its stack trace.</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Error(Exception exception, string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>FATAL</c> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        [StringFormatMethod("format")]
        void Fatal(string format, params object[] args);

        /// <summary>
        /// Logs a formatted message string with the <c>FATAL</c> level.
        /// </summary>
		/// <param name="exception">The exception to log, including its stack trace.</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
		[StringFormatMethod("format")]
        void Fatal(Exception exception, string format, params object[] args);

		#endregion

        #region Properties

		/// <summary>
		/// Gets a value indicating whether logging for <b>DEBUG</b> level is enabled for this logger.
		/// </summary>
		/// <value>
		/// <c>true</c> if logging is enabled for <b>DEBUG</b> events, otherwise <c>false</c>.
		/// </value>
        bool IsDebugEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether logging for <b>INFO</b> level is enabled for this logger.
		/// </summary>
		/// <value>
		/// <c>true</c> if logging is enabled for <b>INFO</b> events, otherwise <c>false</c>.
		/// </value>
        bool IsInfoEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether logging for <b>WARN</b> level is enabled for this logger.
		/// </summary>
		/// <value>
		/// <c>true</c> if logging is enabled for <b>WARN</b> events, otherwise <c>false</c>.
		/// </value>
        bool IsWarnEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether logging for <b>ERROR</b> level is enabled for this logger.
		/// </summary>
		/// <value>
		/// <c>true</c> if logging is enabled for <b>ERROR</b> events, otherwise <c>false</c>.
		/// </value>
        bool IsErrorEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether logging for <b>FATAL</b> level is enabled for this logger.
		/// </summary>
		/// <value>
		/// <c>true</c> if logging is enabled for <b>FATAL</b> events, otherwise <c>false</c>.
		/// </value>
        bool IsFatalEnabled { get; }

        #endregion
    }
}
