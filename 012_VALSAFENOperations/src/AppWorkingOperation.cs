/*
 * Logs an application-wide session record. The constructor builds a startup banner for the calling
 * assembly. Once the operation is first published, it switches its message to a working line and
 * republishes it every fifteen minutes on a one-shot timer that re-arms itself. If the shared log
 * has debug enabled at publish time, a second self-re-arming timer reports operation statistics.
 * Dispose stops the working timer, swaps in a finished banner with the same session GUID, reports
 * statistics and finishes through the base operation.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;

namespace Operations
{
    public class AppWorkingOperation : Operation
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed instance; it is null
        /// until one is built. The first Operation constructor falls back to it as parent.
        /// </summary>
        public static AppWorkingOperation Instance {get { return _instance; }}

        private const string WhiteSpace = "            ";
        private static AppWorkingOperation _instance;
        private readonly object _syncObj = new object();
        private readonly Guid _appSessionGuid = Guid.NewGuid();
        private readonly TimeSpan _stillWorkingPeriod = TimeSpan.FromMinutes(15);
        private TimeSpan _logStatisticsPeriod = TimeSpan.FromMinutes(15);

        private Timer _stillWorkingTimer;
        private Timer _logStatisticsTimer;

        /// <summary>
        /// delayedPublish is true, so nothing is logged here; the banner goes out only when Publish
        /// is called. Field initializers run before the base constructor, so the session GUID and
        /// period are already set when GetMessage reads them. The message "App started" set by the
        /// base is replaced before any publish.
        /// </summary>
        public AppWorkingOperation(Func<Logger.ILog> getLog = null) 
            : base("App started", ReportLogModes.Publish, Logger.LogLevel.System, getLog, true)
        {
            _instance = this;
            Message = GetMessage(Assembly.GetCallingAssembly());
        }

        private string GetMessage(Assembly mainAssembly)
        {
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine("{0}=========================================== STARTED ===========================================".F(WhiteSpace));
            sb.AppendFormat("{0}Title             : {1}\r\n", WhiteSpace, GetAssemblyAttribute<AssemblyTitleAttribute>(mainAssembly, a => a.Title));
            sb.AppendFormat("{0}TargetFramework   : {1}\r\n", WhiteSpace, GetAssemblyAttribute<TargetFrameworkAttribute>(mainAssembly, a => a.FrameworkDisplayName));
            sb.AppendFormat("{0}Location          : {1}\r\n", WhiteSpace, mainAssembly.Location);
            sb.AppendFormat("{0}AssemblyFullName  : {1}\r\n", WhiteSpace, mainAssembly.FullName);
            sb.AppendFormat("{0}LocalTimeOffset   : {1}\r\n", WhiteSpace, DateTimeOffset.Now);
            sb.AppendFormat("{0}StillWorkingPeriod: {1}\r\n", WhiteSpace, _stillWorkingPeriod);
            sb.AppendFormat("{0}AppSessionGUID    : {1}\r\n", WhiteSpace, _appSessionGuid);
            sb.AppendFormat("{0}OS                : {1}\r\n", WhiteSpace, Environment.OSVersion.VersionString);
            sb.AppendFormat("{0}Platform          : {1}\r\n", WhiteSpace, Environment.OSVersion.Platform);
            sb.AppendLine("{0}=========================================== STARTED ===========================================".F(WhiteSpace));
            sb.AppendLine();
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Reads the first attribute of type T declared directly on the assembly, without inherited
        /// ones. It returns "Not defined" when there is none, e.g. for an assembly without
        /// AssemblyTitleAttribute.
        /// </summary>
        private string GetAssemblyAttribute<T>(Assembly assembly, Func<T, string> getValue) where T : Attribute
        {
            var attr = (T)assembly.GetCustomAttributes(typeof(T), false).FirstOrDefault();
            if (attr != null)
            {
                return getValue(attr);
            }
            return "Not defined";
        }

        /// <summary>
        /// Timer callback: it republishes the working line, then arms a new one-shot timer. The
        /// next tick therefore comes fifteen minutes after this publish returns, not on a fixed
        /// schedule.
        /// </summary>
        private void StillWorking(object state)
        {
            this.Publish();
            _stillWorkingTimer = new Timer(StillWorking, null, _stillWorkingPeriod, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs after every Publish and from base Dispose. Double-checked locking on _syncObj lets
        /// concurrent publishes create each timer at most once. The first working timer waits only
        /// 1 ms, so the working line follows the first publish almost at once.
        /// </summary>
        protected override void OnPublished()
        {
            base.OnPublished();
            if (_stillWorkingTimer == null)
            {
                lock (this._syncObj)
                {
                    if (_stillWorkingTimer == null)
                    {
                        Message = $"==== Working {_appSessionGuid} ====";
                        _stillWorkingTimer = new Timer(StillWorking, null, TimeSpan.FromMilliseconds(1), Timeout.InfiniteTimeSpan);
                    }
                }
            }
            if (SharedLog.IsDebugEnabled && _logStatisticsTimer == null)
            {
                lock (this._syncObj)
                {
                    if (_logStatisticsTimer == null)
                    {
                        // Armed only if debug logging is on at a publish; while it stays null,
                        // later publishes check again.
                        _logStatisticsTimer = new Timer(LogStatistics, null, this._logStatisticsPeriod, Timeout.InfiniteTimeSpan);
                    }
                }
            }
        }

        /// <summary>
        /// Sets how often the statistics are logged; read when the statistics timer is next armed.
        /// </summary>
        public void SetLogStatisticsPeriod(TimeSpan period)
        {
            _logStatisticsPeriod = period;
        }

        public override string GetOperationName()
        {
            return "AppWorking";
        }

        private void LogStatistics(object state)
        {
            Statistics.Report();
            _logStatisticsTimer = new Timer(LogStatistics, null, _logStatisticsPeriod, Timeout.InfiniteTimeSpan);
        }

        public override void Dispose()
        {
            _stillWorkingTimer?.Dispose();
            Message = string.Format("\r\n\r\n{0}===================== FINISHED =====================\r\n{0}AppSessionGUID: {1}\r\n{0}===================== FINISHED =====================\r\n\r\n", WhiteSpace, _appSessionGuid);
            Statistics.Report();
            // base.Dispose calls OnPublished. The field is nulled only afterwards, because a null
            // field at that point would arm a fresh working timer on a disposed operation.
            base.Dispose();
            _stillWorkingTimer = null;
        }
    }
}
