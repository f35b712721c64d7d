using System;
using System.IO;
using System.Reflection;

namespace VALSAFEN.Integration.Log4net
{
    /// <summary>
    /// The concrete Log4Net Factory.
    /// </summary>
    public class Log4netFactory :
        Client.Core.Logging.LoggerFactoryBase
    {
        /// <summary>
        /// Perform the class's procedures.
        /// </summary>
        public override void Init()
        {
            // The entry assembly is null when the process was started from unmanaged code, so the
            // calling assembly supplies the name and version instead.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            var assemblyName = assembly.GetName();

            log4net.GlobalContext.Properties["ApplicationName"] = "Online Backup and Recovery Manager";
            log4net.GlobalContext.Properties["AssemblyName"] = assemblyName.Name;
            // Only major.minor.build are kept, for example 2.4.117 from 2.4.117.0.
            log4net.GlobalContext.Properties["AssemblyVersion"] = assemblyName.Version.ToString(3);
            log4net.GlobalContext.Properties["AppData"] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            log4net.GlobalContext.Properties["LocalAppData"] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            log4net.GlobalContext.Properties["CommonAppData"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            log4net.GlobalContext.Properties["LogsFolder"] = Client.Core.Settings.ApplicationSettings.LogsFolder;

            // Properties are set before configuring so that appenders and layouts resolved during
            // configuration can already read them. The file lies beside the programs, and later
            // edits to it are reapplied while the process runs.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        }

        protected override global::Operations.Logger.ILog CreateLogger(string name)
        {
            return new Log4netLogger(name);
        }

        protected override global::Operations.Logger.ILog CreateFileLogger(string name)
        {
            // File loggers are deliberately discarded here, so every call on them does nothing.
            return new global::Operations.Logger.NullLogger();
        }
    }
}
