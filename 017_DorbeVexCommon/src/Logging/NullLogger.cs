/*
 * Logger that discards everything: every ILog method is implemented explicitly with an empty body,
 * and each Is*Enabled property returns false. A caller that checks a flag first can skip building
 * the message. Because the members are explicit, they are reachable only through an ILog
 * reference, which is how LogManager.NullLog is typed.
 */
using System;
using System.Diagnostics;

namespace DorbeVex.Common.Logging
{
    public class NullLogger : ILog
    {
        /// <summary>
        /// Empty body: message.ToString() is never called, so a null message is harmless here,
        /// unlike in FileLogger.
        /// </summary>
        void ILog.Debug<T>(T message)
        {
        }

        /// <summary>
        /// The exception is accepted and ignored; its chain is never walked.
        /// </summary>
        void ILog.Debug<T>(Exception exception, T message)
        {
            
        }

        /// <summary>
        /// Format and arguments are dropped without formatting, so a malformed format string cannot
        /// throw here.
        /// </summary>
        void ILog.Debug(string format, params object[] args)
        {
           
        }

        void ILog.Debug(Exception exception, string format, params object[] args)
        {
            
        }

        void ILog.Info<T>(T message)
        {
        }

        void ILog.Info<T>(Exception exception, T message)
        {
            
        }

        void ILog.Info(string format, params object[] args)
        {
           
        }

        void ILog.Info(Exception exception, string format, params object[] args)
        {
          
        }

        void ILog.Warn<T>(T message)
        {
        }

        void ILog.Warn<T>(Exception exception, T message)
        {
           
        }

        void ILog.Warn(string format, params object[] args)
        {
           
        }

        void ILog.Warn(Exception exception, string format, params object[] args)
        {
          
        }

        void ILog.Error<T>(T message)
        {
        }

        void ILog.Error<T>(Exception exception, T message)
        {
           
        }

        void ILog.Error(string format, params object[] args)
        {
            
        }

        void ILog.Error(Exception exception, string format, params object[] args)
        {
            
        }

        void ILog.Fatal<T>(T message)
        {
        }

        void ILog.Fatal<T>(Exception exception, T message)
        {
         
        }

        void ILog.Fatal(string format, params object[] args)
        {
           
        }

        void ILog.Fatal(Exception exception, string format, params object[] args)
        {
            
        }


	    /// <summary>
	    /// These five checks return false to match the empty write methods, so a guarded call
	    /// writes nothing.
	    /// </summary>
	    bool ILog.IsDebugEnabled
	    {
		    get { return false; }
	    }

		bool ILog.IsInfoEnabled
		{
			get { return false; }
		}

		bool ILog.IsWarnEnabled
		{
			get { return false; }
		}

		bool ILog.IsErrorEnabled
		{
			get { return false; }
		}

		bool ILog.IsFatalEnabled
		{
			get { return false; }
		}
    }
}
