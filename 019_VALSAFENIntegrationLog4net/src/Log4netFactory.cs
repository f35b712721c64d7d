/*
 * Starts log4net for the process and hands out loggers to the shared factory base. Init publishes
 * application and folder properties into log4net's global context, then loads log4net.config and
 * watches it for changes. Call Init before any logger is created so those properties are set
 * before configuration loads.
 */
using System;
using System.IO;
using Operations.Logger;

namespace VALSAFEN.Integration.Log4net
{
    public class Log4netFactory : LoggerFactoryBase
    {
        public override void Init()
        {
            // GetEntryAssembly can return null when no managed entry point exists, so the calling
            // assembly is used instead.
            var entryAssembly = System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetCallingAssembly();
            var assemblyName = entryAssembly.GetName();

            log4net.GlobalContext.Properties["ApplicationName"] = "Online Backup and Recovery Manager";
            log4net.GlobalContext.Properties["AssemblyName"] = assemblyName.Name;
            log4net.GlobalContext.Properties["AssemblyVersion"] = assemblyName.Version.ToString(3);
            log4net.GlobalContext.Properties["AppData"] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            log4net.GlobalContext.Properties["LocalAppData"] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            log4net.GlobalContext.Properties["CommonAppData"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The relative path resolves against the current working directory, and log4net
            // reloads the configuration whenever that file changes.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo("log4net.config"));

        }

        protected override ILog CreateLogger(string name)
        {
            return new Log4netLogger(name);
        }

        protected override ILog CreateFileLogger(string name)
        {
            // File-logger requests get a NullLogger rather than a log4net-backed logger.
            return new NullLogger();
        }
    }
}
