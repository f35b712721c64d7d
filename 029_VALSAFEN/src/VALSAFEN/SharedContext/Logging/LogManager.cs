using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.SharedContext.Logging
{
    /// <summary>
    /// Named logs come from the factory given to Setup; GetFileLog makes a file logger in the temp folder.
    /// </summary>
    public class LogManager : ILogManager, ISharedLogManager
    {
        private readonly ILog _nullLog = new NullLogger();

        private readonly object _sync = new object();

        private LoggerFactoryBase _factory;
        
        public void Setup(LoggerFactoryBase fact)
        {
            lock (_sync)
            {
                _factory = fact;
                NDC = fact?.NDC;
            }
        }

        public ILog NullLog
        {
            get { return _nullLog; }
        }

        public NestedDiagnosticsContext NDC { get; private set; }

        public LogSettings LogSettings { get; } = new LogSettings();

        public Caliburn.Micro.IEventAggregator EventAggregator { get; } = new Caliburn.Micro.EventAggregator();

        public TimeSpan ElapsedFromAppStarted { get; private set; }

        public ILog GetFileLog(string name)
        {
            lock (_sync)
            {
                // An empty name gives the shared null logger and not a file.
                if (string.IsNullOrEmpty(name))
                    return NullLog;

                // Leading dots are stripped so they do not double the separator. For example,
                // "..Setup" becomes "Setup".
                if (name.StartsWith("."))
                    name = name.TrimStart('.');

                // Each call creates a new Debug-level logger in the temp folder. For example, the
                // name "Setup" gives "VALSAFEN.Setup.log".
                return new FileLogger
                (
                  Path.GetTempPath(),
                  string.Format("VALSAFEN.{0}.log", name),
                  LogLevel.Debug
                );
            }
        }

        public ILog GetLog<T>()
        {
            return GetLog(typeof (T).Name);
        }

        public ILog GetLog(Type type)
        {    
            // A null type gives the null logger.
            return type == null ? NullLog : GetLog(type.Name);
        }

        public ILog GetLog(string name)
        {
            lock (_sync)
            {
                if (string.IsNullOrEmpty(name))
                    return NullLog;

                if (name.StartsWith("."))
                    name = name.TrimStart('.');
                
                 // Without a factory the name gets the null logger.
                 return _factory == null ? _nullLog : _factory.GetLogger(name);
            }
        }

        /// <summary>
        ///   Return uint the file name formatted as [AssemblyName]_v[Version].log
        /// </summary>
        /// <returns></returns>
        public string GetLogFileNameFromAssembly()
        {
            // GetEntryAssembly is null when the process was started from unmanaged code, so the
            // calling assembly is used then.
            var currentAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            var name = currentAssembly.GetName();
            return string.Format("{0}_v{1}.log", name.Name, name.Version.ToString(3));
        }

    }
}
