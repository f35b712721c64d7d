/*
 * Adapts the application's logging interface onto a log4net core logger. Every public write method
 * first checks its level's enabled flag, so a disabled level costs only that check. The
 * format-string overloads build their text through FormatMessage, and every path ends in Write.
 * Write hands log4net a caller stack boundary type, so that recorded location details point at the
 * code that called this logger rather than at this wrapper. That boundary type is found by walking
 * the stack on the first write and is kept in a static field shared by all instances.
 */
namespace VALSAFEN.Integration.Log4net
{
    using System;
    using System.Diagnostics;

    /// <summary>
	/// Summary description for Log4NetLogger.
	/// </summary>
    public class Log4netLogger : global::Operations.Logger.ILog
    {
        /// <summary>
        /// Core logger taken from the named log4net logger; writes go through its Log method so the
        /// boundary type can be passed explicitly.
        /// </summary>
        private readonly log4net.Core.ILogger log;

        public Log4netLogger(string name)
        {
            // log4net returns the same logger for the same name, so instances created with one
            // name share level settings and appenders.
            this.log = log4net.LogManager.GetLogger(name).Logger;
        }

        #region ILog Members

        /// <summary>
        /// Generic overloads pass the value through as an object, and log4net renders it only after
        /// the level check has passed.
        /// </summary>
        public void Debug<T>(T message)
        {
            if (this.IsDebugEnabled)
            {
                this.Write(log4net.Core.Level.Debug, message, null);
            }
        }

        public void Debug<T>(Exception exception, T message)
        {
            if (this.IsDebugEnabled)
            {
                this.Write(log4net.Core.Level.Debug, message, exception);
            }
        }

        /// <summary>
        /// string.Format runs only inside the level check, so arguments for a disabled level are
        /// never formatted.
        /// </summary>
        public void Debug(string format, params object[] args)
        {
            if (this.IsDebugEnabled)
            {
                this.Write(log4net.Core.Level.Debug, FormatMessage(format, args), null);
            }
        }

        public void Debug(Exception exception, string format, params object[] args)
        {
            if (this.IsDebugEnabled)
            {
                this.Write(log4net.Core.Level.Debug, FormatMessage(format, args), exception);
            }
        }

        /// <summary>
        /// The Info overloads repeat the Debug pattern at the Info level.
        /// </summary>
        public void Info<T>(T message)
        {
            if (this.IsInfoEnabled)
            {
                this.Write(log4net.Core.Level.Info, message, null);
            }
        }

        public void Info<T>(Exception exception, T message)
        {
            if (this.IsInfoEnabled)
            {
                this.Write(log4net.Core.Level.Info, message, exception);
            }
        }

        public void Info(string format, params object[] args)
        {
            if (this.IsInfoEnabled)
            {
                this.Write(log4net.Core.Level.Info, FormatMessage(format, args), null);
            }
        }

        public void Info(Exception exception, string format, params object[] args)
        {
            if (this.IsInfoEnabled)
            {
                this.Write(log4net.Core.Level.Info, FormatMessage(format, args), exception);
            }
        }

        /// <summary>
        /// The Warn overloads repeat the same pattern at the Warn level.
        /// </summary>
        public void Warn<T>(T message)
        {
            if (this.IsWarnEnabled)
            {
                this.Write(log4net.Core.Level.Warn, message, null);
            }
        }
        
        public void Warn<T>(Exception exception, T message)
        {
            if (this.IsWarnEnabled)
            {
                this.Write(log4net.Core.Level.Warn, message, exception);
            }
        }

        public void Warn(string format, params object[] args)
        {
            if (this.IsWarnEnabled)
            {
                this.Write(log4net.Core.Level.Warn, FormatMessage(format, args), null);
            }
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            if (this.IsWarnEnabled)
            {
                this.Write(log4net.Core.Level.Warn, FormatMessage(format, args), exception);
            }
        }

        /// <summary>
        /// The Error overloads repeat the same pattern at the Error level.
        /// </summary>
        public void Error<T>(T message)
        {
            if (this.IsErrorEnabled)
            {
                this.Write(log4net.Core.Level.Error, message, null);
            }
        }

        public void Error<T>(Exception exception, T message)
        {
            if (this.IsErrorEnabled)
            {
                this.Write(log4net.Core.Level.Error, message, exception);
            }
        }

        public void Error(string format, params object[] args)
        {
            if (this.IsErrorEnabled)
            {
                this.Write(log4net.Core.Level.Error, FormatMessage(format, args), null);
            }
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            if (this.IsErrorEnabled)
            {
                this.Write(log4net.Core.Level.Error, FormatMessage(format, args), exception);
            }
        }

        /// <summary>
        /// The Fatal overloads repeat the same pattern at the Fatal level.
        /// </summary>
        public void Fatal<T>(T message)
        {
            if (this.IsFatalEnabled)
            {
                this.Write(log4net.Core.Level.Fatal, message, null);
            }
        }

        public void Fatal<T>(Exception exception, T message)
        {
            if (this.IsFatalEnabled)
            {
                this.Write(log4net.Core.Level.Fatal, message, exception);
            }
        }

        public void Fatal(string format, params object[] args)
        {
            if (this.IsFatalEnabled)
            {
                this.Write(log4net.Core.Level.Fatal, FormatMessage(format, args), null);
            }
        }

        public void Fatal(Exception exception, string format, params object[] args)
        {
            if (this.IsFatalEnabled)
            {
                this.Write(log4net.Core.Level.Fatal, FormatMessage(format, args), exception);
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsDebugEnabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is debug enabled; otherwise, <c>false</c>.
        /// </value>
        /// <returns>True if debug is enabled, else false</returns>
        public bool IsDebugEnabled
        {
            // The answer comes from the logger's current configuration on each call; nothing is
            // cached here.
            get { return this.log.IsEnabledFor(log4net.Core.Level.Debug); }
        }

        /// <summary>
        /// Gets a value indicating whether IsInfoEnabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is info enabled; otherwise, <c>false</c>.
        /// </value>
        /// <returns>True if Info is enabled, else false</returns>
        public bool IsInfoEnabled
        {
            get { return this.log.IsEnabledFor(log4net.Core.Level.Info); }
        }

        /// <summary>
        /// Gets a value indicating whether IsWarnEnabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is warn enabled; otherwise, <c>false</c>.
        /// </value>
        /// <returns>True if Warn is enabled, else false</returns>
        public bool IsWarnEnabled
        {
            get { return this.log.IsEnabledFor(log4net.Core.Level.Warn); }
        }

        /// <summary>
        /// Gets a value indicating whether IsErrorEnabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is error enabled; otherwise, <c>false</c>.
        /// </value>
        /// <returns>True if Error is enabled, else false</returns>
        public bool IsErrorEnabled
        {
            get { return this.log.IsEnabledFor(log4net.Core.Level.Error); }
        }

        /// <summary>
        /// Gets a value indicating whether IsFatalEnabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is fatal enabled; otherwise, <c>false</c>.
        /// </value>
        /// <returns>True if Fatal is enabled, else false</returns>
        public bool IsFatalEnabled
        {
            get { return this.log.IsEnabledFor(log4net.Core.Level.Fatal); }
        }
        #endregion

        /// <summary>
        /// Turns a malformed format into a readable marker line instead of letting the logging call
        /// throw. Only FormatException is caught.
        /// </summary>
        private static string FormatMessage(string format, object[] args)
        {
            string argsMerge;

	        try
	        {
		        return string.Format(format, args);
	        }
	        catch (FormatException)
	        {
		        // Lists the arguments with null shown as NULL. For example, format "{0} of {1}"
		        // with args ["a"] fails on index 1 and yields "BAD STRING FORMAT! format=[{0} of
		        // {1}]; args=[a]", and args [1, null] list as "1; NULL".
		        argsMerge = args == null ? "NULL" : string.Join("; ", Array.ConvertAll(args, a => a == null ? "NULL" : a.ToString()));
		        return string.Format("BAD STRING FORMAT! format=[{0}]; args=[{1}]", format, argsMerge);
	        }
        }
        
        /// <summary>
        /// Shared final step for every level and overload; a null exception means the overload had
        /// none.
        /// </summary>
        private void Write(log4net.Core.Level logLevel, object message, Exception exception)
        {
            // The boundary is computed only while the static field is still null, which in
            // practice means the first write from any instance.
            if (callerStackBoundaryType == null)
            {
                var thisType = this.GetType();

                lock (thisType)
                {
                    // Fallback used when every frame on the stack belongs to this logger's type
                    // hierarchy.
                    callerStackBoundaryType = typeof(global::Operations.Logger.ILog);

                    // Frame 0 of a fresh StackTrace is Write itself, so the search starts at frame
                    // 1.
                    var st = new StackTrace();
                    for (var i = 1; i < st.FrameCount; ++i)
                    {
                        // Finds the first frame whose declaring type lies outside this logger's
                        // hierarchy. For example, with frames Write, Debug, Service.Run, the check
                        // at i = 2 fails, and Debug's declaring type becomes the boundary.
                        if (!this.IsInTypeHierarchy(thisType, st.GetFrame(i).GetMethod().DeclaringType))
                        {
                            // The boundary is the last frame still inside the wrapper; log4net
                            // treats the frame after it as the caller.
                            callerStackBoundaryType = st.GetFrame(i - 1).GetMethod().DeclaringType;
                            break;
                        }
                    }
                }
            }

            // log4net uses the boundary type to locate the caller, filters by level, and passes
            // the event to the configured appenders.
            this.log.Log(callerStackBoundaryType, logLevel, message, exception);
        }

        /// <summary>
        /// Walks currentType up through its base types and stops before object. It returns true
        /// only when checkType is met on the way, so a null checkType is never matched.
        /// </summary>
        private bool IsInTypeHierarchy(Type currentType, Type checkType)
        {
            while (currentType != null && currentType != typeof(object))
            {
                if (currentType == checkType)
                {
                    return true;
                }

                currentType = currentType.BaseType;
            }

            return false;
        }

        #region Excuted once.
        
        /// <summary>
        /// The caller stack boundary type.
        /// </summary>
        private static Type callerStackBoundaryType;
        #endregion
    }
}
