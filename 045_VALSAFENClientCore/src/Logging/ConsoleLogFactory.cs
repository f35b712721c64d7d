/*
 * Logger factory that returns one shared ConsoleLogger, built with the given level, for every
 * name, whether a plain or a file logger is asked for.
 */
using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
	public class ConsoleLogFactory : LoggerFactoryBase
	{
		private readonly ILog logger;

		public ConsoleLogFactory(LogLevel level)
		{
			this.logger = new ConsoleLogger(level);
		}

		public override void Init()
		{
		}

		public override ILog GetFileLogger(string name)
		{
			return logger;
		}

		protected override ILog CreateLogger(string name)
		{
			return logger;
		}

		protected override ILog CreateFileLogger(string name)
		{
			return logger;
		}
	}
}
