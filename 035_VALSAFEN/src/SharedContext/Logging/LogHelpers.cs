/*
 * Adds a write method to any ILog that picks the severity from a LogLevel value.
 */
namespace VALSAFEN.SharedContext.Logging
{
    public static class ILogExt
    {
        /// <summary>
        /// Routes to the matching format overload; None hits no case and logs nothing, and Full has
        /// the same value as Debug, so it goes to Debug.
        /// </summary>
        public static void Write(this ILog log, LogLevel logLevel, string message, params object[] args)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    log.Debug(message, args);
                    break;
                case LogLevel.Info:
                    log.Info(message, args);
                    break;
                case LogLevel.Warn:
                    log.Warn(message, args);
                    break;
                case LogLevel.Fatal:
                    log.Fatal(message, args);
                    break;
                case LogLevel.Error:
                    log.Error(message, args);
                    break;
            }
        }
	}
}
