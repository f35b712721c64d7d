/*
 * Static entry point for loggers. The static constructor installs a Log4NetFactory writing to a
 * file named after the entry assembly. Each lookup then takes _sync and asks the current factory,
 * which caches loggers by name. GetLog returns NullLog for a null type or when no factory is set.
 */
using System;
using DorbeVex.Common.Logging.log4net;

using System.Reflection;
using System.IO;

namespace DorbeVex.Common.Logging
{
    public static class LogManager
    {
        static readonly object _sync;
		public static volatile ILog NullLog;
		private static LoggerFactoryBase _factory;

		static LogManager()
		{
			_sync = new object();
			NullLog = new NullLogger();

			lock (_sync) {
				// Falls back to the calling assembly when GetEntryAssembly returns null.
				Assembly thisApp = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
				var prim = thisApp.GetName();

				string logFilePath = Path.Combine(ApplicationSettings.LogsFolder, string.Format("{0}-{1}.log", prim.Name, prim.Version.ToString(3)));

				Factory = new Log4NetFactory(ApplicationSettings.LogLevelE, logFilePath);
			}
		}

		/// <summary>
		/// Applied only to the factory current at call time; a factory set later through Factory
		/// does not receive this sender.
		/// </summary>
		public static void SetCrashReportSender(ICrashReportSender sender) {
			if (sender == null) {
				throw new ArgumentNullException("sender");
			}
			lock (_sync) {
				if (_factory != null)
					_factory.CrashReportSender = sender;
			}
		}

        public static ILog GetLog<T>() {
            return GetLog(typeof(T).Name);
        }

        public static ILog GetLog(Type type) {
			return (type != null)?GetLog(type.Name):NullLog;
        }

		static string GetName(string name)
		{
			if (name.StartsWith("DorbeVex"))
				name = name.TrimStart(new[] { '.' });

			return name;
		}

        public static ILog GetLog(string name) {
			lock (_sync) {
				name = GetName(name);
				return _factory == null ? NullLog : _factory.GetLogger(name);
			}
        }

		public static ILog GetFileLog(string name)
		{
			lock (_sync)
			{
				if (string.IsNullOrEmpty(name))
				{
					return NullLog;
				}

				name = GetName(name);
				if (!string.IsNullOrEmpty(name))
				{
					var level = ApplicationSettings.LogLevelE;
					// The factory's name cache is shared with GetLog, so a name already fetched
					// there returns that logger instead of a new file logger.
					return _factory.GetFileLogger(name, GetLogFileName(name), level);
				}

				return _factory == null ? NullLog : _factory.GetLogger(name);
			}
		}

		private static string GetLogFileName(string name)
		{
			Assembly thisApp = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
			var primAssm = thisApp.GetName();

			string logFilePath = Path.Combine(ApplicationSettings.LogsFolder, string.Format("{0}-{1}-{2}.log", primAssm.Name, name, primAssm.Version.ToString(3)));

			return logFilePath;
		}

		public static LoggerFactoryBase Factory
		{
			get
			{
				return _factory;
			}
			set
			{
                LoggerFactoryBase factoryBase;
				lock (_sync) {
					// A null value installs a DefaultLoggerFactory. Init runs before the factory
					// is published, under the same lock the lookups take.
					factoryBase = value ?? new DefaultLoggerFactory();
					factoryBase.Init();
					_factory = factoryBase;
				}
			}
		}
    }
}
