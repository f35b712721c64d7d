/*
 * Adds a single Write call that routes a format string and its arguments to the ILog method
 * matching the given level.
 */
namespace VALSAFEN.Client.Core.Logging
{
    public static class ILogExt
    {
        public static void Write(this ILog log, LogLevel logLevel, string message, params object[] args)
        {
            // None and any combination that matches no case log nothing; Full has the same value
            // as Debug and is routed there.
            switch (logLevel)
            {
                case LogLevel.Fatal:
                    log.Fatal(message, args);
                    break;
                case LogLevel.Error:
                    log.Error(message, args);
                    break;
                case LogLevel.Warn:
                    log.Warn(message, args);
                    break;
                case LogLevel.Info:
                    log.Info(message, args);
                    break;
                case LogLevel.Debug:
                    log.Debug(message, args);
                    break;
            }
        }
    }
}
