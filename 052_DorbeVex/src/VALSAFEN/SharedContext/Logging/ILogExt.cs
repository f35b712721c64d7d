/*
 * Routes a LogLevel value to the matching ILog format method.
 */
namespace Operations.Logger
{
  public static class ILogExt
  {
    public static void Write(this ILog log, LogLevel severity, string format, params object[] para)
    {
      // Aliases share values, so Verbose and Full land on Debug; Trace goes to Debug, System and
      // All go to Info, and Progress or any unlisted combination logs nothing.
      switch (severity)
      {
        case LogLevel.Debug:
          log.Debug (format, para);
          break;
        case LogLevel.Error:
          log.Error (format, para);
          break;
        case LogLevel.Fatal:
          log.Fatal (format, para);
          break;
        case LogLevel.Info:
        case LogLevel.System:
        case LogLevel.All:
          log.Info (format, para);
          break;
        case LogLevel.Trace:
          log.Debug (format, para);
          break;
        case LogLevel.None:
          break;
        case LogLevel.Warn:
          log.Warn (format, para);
          break;
      }
    }
  }
}
