/*
 * Sends a format call to the ILog method for the given level; Full shares Debug's value and goes
 * to Debug, while None and combined flag values match no case and are dropped without error.
 */
namespace VALSAFEN.Client.Core.Logging
{
	public static class ILogExt
	{
		public static void Write(this ILog log, LogLevel level, string format, params object[] args)
		{
			switch (level)
			{
				case LogLevel.Info:
                    log.Info(format, args);
					break;
				case LogLevel.Error:
                    log.Error(format, args);
			        break;
				case LogLevel.Debug:
                    log.Debug(format, args);
			        break;
				case LogLevel.Fatal:
                    log.Fatal(format, args);
			        break;
				case LogLevel.Warn:
					log.Warn(format, args);
					break;
			}
		}
	}
}
