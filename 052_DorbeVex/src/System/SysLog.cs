using Operations.Logger;

namespace System
{
    /// <summary>
    /// The application's own log ("SysLog"), for code that logs without a log of its own.
    /// </summary>
    public static class SysLog
    {
        /// <summary>
        /// How much a Trace message tells: Detailed ones are debug output, the others information.
        /// </summary>
        public enum Type
        {
            General,
            Detailed,
            INF
        }

        public static ILog Log
        {
            get { return LogManager.GetLog(typeof(SysLog)); }
        }

        public static void Trace(string format, params object[] args)
        {
            Log.Debug(format, args);
        }

        public static void Trace(Type type, string format, params object[] args)
        {
            if (type == Type.Detailed)
            {
                Log.Debug(format, args);
            }
            else
            {
                Log.Info(format, args);
            }
        }

        public static void Debug(string format, params object[] args)
        {
            Log.Debug(format, args);
        }

        public static void Debug(Exception exception, string format, params object[] args)
        {
            Log.Debug(exception, format, args);
        }

        public static void Info(string format, params object[] args)
        {
            Log.Info(format, args);
        }

        public static void Info(Exception exception, string format, params object[] args)
        {
            Log.Info(exception, format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Log.Warn(format, args);
        }

        public static void Warn(Exception exception, string format, params object[] args)
        {
            Log.Warn(exception, format, args);
        }

        public static void Warn(Exception exception)
        {
            Log.Warn(exception, exception.Message);
        }

        public static void Error(Exception exception)
        {
            Log.Error(exception, exception.Message);
        }

        public static void Error(string format, params object[] args)
        {
            Log.Error(format, args);
        }

        public static void Error(Exception exception, string format, params object[] args)
        {
            Log.Error(exception, format, args);
        }

        public static void LogError(Exception exception, string format, params object[] args)
        {
            Log.Error(exception, format, args);
        }
    }
}
