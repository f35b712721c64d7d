/*
 * Lets the log level be chosen at runtime by dispatching to the matching format overload of ILog.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Logging
{
    internal static class ILogExt
    {
        public static void Write(this ILog log, LogLvlContract logLevel, string message, params object[] args)
        {
            switch (logLevel)
            {
                case LogLvlContract.Debug:
                    log.Debug(message, args);
                    break;

                case LogLvlContract.Info:
                    log.Info(message, args);
                    break;

                case LogLvlContract.Warn:
                    log.Warn(message, args);
                    break;

                case LogLvlContract.Error:
                    log.Error(message, args);
                    break;

                case LogLvlContract.Fatal:
                    log.Fatal(message, args);
                    break;

                // A value that is not exactly one of the five levels, such as a combination of
                // flags, is dropped silently.
                default:
                    break;
            }
        }
    }
}
