/*
 * Base for logger factories: GetLogger and GetFileLogger share one name-keyed cache under its
 * lock. Each name therefore yields the same logger on every call, whichever method created it
 * first. Subclasses supply Init and CreateLogger.
 */
using System.Collections.Generic;
using System.IO;

namespace DorbeVex.Common.Logging {
	public abstract class LoggerFactoryBase {
		private readonly Dictionary<string, ILog> _dictionary = new Dictionary<string, ILog>();
		ICrashReportSender _sender;

		public abstract void Init();

		protected abstract ILog CreateLogger(string name);

		public virtual ICrashReportSender CrashReportSender {
			get
			{
				return _sender;
			}
			set
			{
				_sender = value;
			}
		}

		public ILog GetLogger(string name) {
			lock (_dictionary) {
				if (_dictionary.ContainsKey(name))
					return _dictionary[name];

				ILog logger = CreateLogger(name);
				_dictionary.Add(name, logger);
				return logger;
			}
		}

		public virtual ILog GetFileLogger( string name, string logFileName, LogLevel level ) {
			lock (_dictionary) {
				if ( _dictionary.ContainsKey( name ) )
					return _dictionary[ name ];

				// The path is split back into directory and file name for FileLogger, which
				// creates a missing directory.
				var logger = new FileLogger( System.IO.Path.GetDirectoryName( logFileName ), System.IO.Path.GetFileName( logFileName ), level );

				_dictionary.Add( name, logger );
				return logger;
			}
		}
	}
}
