/*
 * Adapts the application's ILog interface onto a named log4net logger. Each level method checks
 * its IsXxxEnabled flag first, so disabled levels cost no formatting; format overloads go through
 * FormatMessage, and everything ends in Write. Write finds, once for the whole process, the stack
 * boundary type log4net needs to report the real calling method as the log location. That boundary
 * is static, so every logger instance reuses the value found on the first call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using log4net.Core;
using Operations.Logger;

namespace VALSAFEN.Integration.Log4net
{
    public sealed class Log4netLogger : ILog
    {
        /// <summary>
        /// Shared by all instances; guards the one-time search for the caller boundary type.
        /// </summary>
        private static readonly object _lockObj = new object();
        private readonly ILogger _log;
        /// <summary>
        /// Null until the first Write; after that it holds the type whose frames log4net skips when
        /// it works out the caller location.
        /// </summary>
        private static Type _callerStackBoundaryType;

        public Log4netLogger(string name)
        {
            // Keeps log4net's lower-level ILogger so Write can pass an explicit boundary type and
            // level.
            _log = log4net.LogManager.GetLogger(name).Logger;
        }

        /// <summary>
        /// Generic overloads pass the message through as an object and leave rendering to log4net.
        /// </summary>
        public void Debug<T>(T message)
        {
            if (IsDebugEnabled)
                Write(Level.Debug, message, null);
        }

        public void Debug<T>(Exception exception, T message)
        {
            if (IsDebugEnabled)
                Write(Level.Debug, message, exception);
        }

        public void Debug(string format, params object[] args)
        {
            if (IsDebugEnabled)
                Write(Level.Debug, FormatMessage(format, args), null);
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            if (IsDebugEnabled)
                Write(Level.Debug, FormatMessage(format, args), exception);
        }

        public void Info<T>(T message)
        {
            if (IsInfoEnabled)
                Write(Level.Info, message, null);
        }

        public void Info<T>(Exception exception, T message)
        {
            if (IsInfoEnabled)
                Write(Level.Info, message, exception);
        }

        public void Info(string format, params object[] args)
        {
            if (IsInfoEnabled)
                Write(Level.Info, FormatMessage(format, args), null);
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            if (IsInfoEnabled)
                Write(Level.Info, FormatMessage(format, args), exception);
        }

        public void Warn<T>(T message)
        {
            if (IsWarnEnabled)
                Write(Level.Warn, message, null);
        }

        public void Warn<T>(Exception exception, T message)
        {
            if (IsWarnEnabled)
                Write(Level.Warn, message, exception);
        }

        public void Warn(string format, params object[] args)
        {
            if (IsWarnEnabled)
                Write(Level.Warn, FormatMessage(format, args), null);
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            if (IsWarnEnabled)
                Write(Level.Warn, FormatMessage(format, args), exception);
        }

        public void Error<T>(T message)
        {
            if (IsErrorEnabled)
                Write(Level.Error, message, null);
        }

        public void Error<T>(Exception exception, T message)
        {
            if (IsErrorEnabled)
                Write(Level.Error, message, exception);
        }

        public void Error(string format, params object[] args)
        {
            if (IsErrorEnabled)
                Write(Level.Error, FormatMessage(format, args), null);
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            if (IsErrorEnabled)
                Write(Level.Error, FormatMessage(format, args), exception);
        }

        public void Fatal<T>(T message)
        {
            if (IsFatalEnabled)
                Write(Level.Fatal, message, null);
        }

        public void Fatal<T>(Exception exception, T message)
        {
            if (IsFatalEnabled)
                Write(Level.Fatal, message, exception);
        }

        public void Fatal(string format, params object[] args)
        {
            if (IsFatalEnabled)
                Write(Level.Fatal, FormatMessage(format, args), null);
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            if (IsFatalEnabled)
                Write(Level.Fatal, FormatMessage(format, args), exception);
        }

        /// <summary>
        /// Each flag asks log4net whether the level is enabled for this logger name under the
        /// current configuration.
        /// </summary>
        public bool IsDebugEnabled => _log.IsEnabledFor(Level.Debug);

        public bool IsInfoEnabled => _log.IsEnabledFor(Level.Info);

        public bool IsWarnEnabled => _log.IsEnabledFor(Level.Warn);

        public bool IsErrorEnabled => _log.IsEnabledFor(Level.Error);

        public bool IsFatalEnabled => _log.IsEnabledFor(Level.Fatal);


        /// <summary>
        /// A FormatException yields a readable fallback instead of losing the entry. For example,
        /// format "{0} {1}" with args ["a"] gives "BAD STRING FORMAT! format=[{0} {1}]; args=[a]".
        /// </summary>
        private static string FormatMessage(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException ex)
            {
                // Renders each argument with ToString and joins them with "; ", writing null
                // arguments, or a null array, as "NULL".
                var argString = args == null ? "NULL" : string.Join("; ", Array.ConvertAll(args, delegate (object a) { return a == null ? "NULL" : a.ToString(); }));
                return string.Format("BAD STRING FORMAT! format=[{0}]; args=[{1}]", format, argString);
            }
        }

        /// <summary>
        /// Sends one event to log4net, computing the caller boundary type first if it is not yet
        /// known.
        /// </summary>
        private void Write(Level logLevel, object message, Exception exception)
        {
            if (_callerStackBoundaryType == null)
            {
                lock (_lockObj)
                {
                    // Get this logger instance's type
                    var thisType = GetType();

                    // Set the default caller boundary to be the ILog interface type
                    _callerStackBoundaryType = typeof(Operations.Logger.ILog);

                    // Iterate down through the stack to find the first type that isn't in this logger instance's type hierarchy
                    var stackTrace = new StackTrace();
                    // Frame 0 is Write itself, so the walk begins one frame up.
                    for (int frameIdx = 1;
                        frameIdx < stackTrace.FrameCount;
                        frameIdx++)
                    {
                        // Given the stack Write, Debug<T>, then a caller's method, frame 2 is the
                        // first one outside this type. Frame 1's type, this logger, becomes the
                        // boundary, so log4net reports frame 2 as the location.
                        if (!IsInTypeHierarchy(thisType, stackTrace.GetFrame(frameIdx).GetMethod().DeclaringType))
                        {
                            // If no frame falls outside the hierarchy, the ILog interface type set
                            // above remains the boundary.
                            _callerStackBoundaryType = stackTrace.GetFrame(frameIdx - 1).GetMethod().DeclaringType;
                            break;
                        }
                    }
                }
            }

            // log4net uses the boundary type to locate the caller and filters again by level.
            _log.Log(_callerStackBoundaryType, logLevel, message, exception);
        }

        /// <summary>
        /// Walks checkType's base chain upward from currentType, stopping before object, so object
        /// itself never matches. For this sealed class, only Log4netLogger matches.
        /// </summary>
        private bool IsInTypeHierarchy(Type currentType, Type checkType)
        {
            while ((currentType != null) && (currentType != typeof(object)))
            {
                if (currentType == checkType)
                {
                    return true;
                }

                currentType = currentType.BaseType;
            }
            return false;
        }
    }
}
