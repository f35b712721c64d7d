/*
 * ILog that writes nothing and reports every level disabled, usable where a logger is required but
 * no output is wanted. All members are explicit interface implementations, so they are reachable
 * only through an ILog reference, not through a NullLogger variable.
 */
using System;
using System.Diagnostics;

namespace VALSAFEN.Client.Core.Logging
{
    public class NullLogger : ILog
    {
        public NullLogger()
        {
        }

        #region ILog Members

        /// <summary>
        /// Returning false lets callers that test IsDebugEnabled first skip building the message at
        /// all.
        /// </summary>
        bool ILog.IsDebugEnabled
        {
            get
            {
                return false;
            }
        }

        bool ILog.IsInfoEnabled
        {
            get
            {
                return false;
            }
        }

        bool ILog.IsWarnEnabled
        {
            get
            {
                return false;
            }
        }

        bool ILog.IsErrorEnabled
        {
            get
            {
                return false;
            }
        }

        bool ILog.IsFatalEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Arguments are never touched, so a null message or a mismatched format string is simply
        /// ignored here.
        /// </summary>
        void ILog.Debug<T>(T message) {}
        void ILog.Debug<T>(Exception exception, T message) {}
        void ILog.Debug(string message, params object[] args) {}
        void ILog.Debug(Exception exception, string format, params object[] args) {}

        void ILog.Info<T>(T message) {}
        void ILog.Info<T>(Exception exception, T message) {}
        void ILog.Info(string message, params object[] args) {}
        void ILog.Info(Exception exception, string format, params object[] args) {}


        void ILog.Warn<T>(T message) {}
        void ILog.Warn<T>(Exception exception, T message) {}
        void ILog.Warn(string message, params object[] args) {}
        void ILog.Warn(Exception exception, string format, params object[] args) {}


        void ILog.Error<T>(T message) {}
        void ILog.Error<T>(Exception exception, T message) {}
        void ILog.Error(string message, params object[] args) {}
        void ILog.Error(Exception exception, string format, params object[] args) {}


        void ILog.Fatal<T>(T message) {}
        void ILog.Fatal<T>(Exception exception, T message) {}
        void ILog.Fatal(string message, params object[] args) {}
        void ILog.Fatal(Exception exception, string format, params object[] args) {}

        #endregion
    }
}
