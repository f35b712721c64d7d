/*
 * Writes an application-start banner and then a periodic "still working" line to the log, and a
 * finished banner when disposed. The constructor fills Message with a multi-line banner describing
 * the calling assembly. It passes delayedPublish true, so nothing is logged until an outside
 * Publish call. That first Publish writes the banner. Its OnPublished hook then swaps Message for
 * a short working line and starts a timer that re-publishes on every period. Dispose stops the
 * timer and swaps in the finish text before the base class writes its final line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using Operations.Logger;

namespace Operations
{
    public class AppStartedOperation : OperationBase
    {
        /// <summary>
        /// Indent put before each banner line so that the block stands apart from the log prefix.
        /// </summary>
        private const string _whiteSpace = "            ";

        private readonly object _syncObj = new object();
        /// <summary>
        /// One value per instance, printed in the start, working and finish texts so that all three
        /// can be matched up in the log.
        /// </summary>
        private readonly Guid _appSessionGuid = Guid.NewGuid();
        private readonly TimeSpan _stillWorkingPeriod = TimeSpan.FromMinutes(15);
        private Timer _stillWorkingTimer;

        public AppStartedOperation(Func<ILog>? getLog = null)
            : base("App started", ReportLogModes.Publish, LogLevel.Informative, getLog, true, null)
        {
            // The base constructor has already run by this point, and it did not publish because
            // delayedPublish is true, so the banner is in place before the first Publish.
            Message = GetMessage(Assembly.GetCallingAssembly());
        }

        private string GetMessage(Assembly mainAssembly)
        {
            var message = new StringBuilder();
            message.AppendLine();
            message.AppendLine();
            message.AppendLine($"{_whiteSpace}=========================================== STARTED ===========================================");
            message.AppendFormat("{0}Title             : {1}\r\n", _whiteSpace, GetAssemblyAttribute<AssemblyTitleAttribute>(mainAssembly, item => item.Title));
            message.AppendFormat("{0}TargetFramework   : {1}\r\n", _whiteSpace, GetAssemblyAttribute<TargetFrameworkAttribute>(mainAssembly, item => item.FrameworkDisplayName));
            message.AppendFormat("{0}Location          : {1}\r\n", _whiteSpace, mainAssembly.Location);
            message.AppendFormat("{0}AssemblyFullName  : {1}\r\n", _whiteSpace, mainAssembly.FullName);
            message.AppendFormat("{0}LocalTimeOffset   : {1}\r\n", _whiteSpace, DateTimeOffset.Now);
            message.AppendFormat("{0}StillWorkingPeriod: {1}\r\n", _whiteSpace, _stillWorkingPeriod);
            message.AppendFormat("{0}AppSessionGUID    : {1}\r\n", _whiteSpace, _appSessionGuid);
            message.AppendLine($"{_whiteSpace}=========================================== STARTED ===========================================");
            message.AppendLine();
            message.AppendLine();
            return message.ToString();
        }

        /// <summary>
        /// Looks only at attributes declared directly on the assembly and takes the first of type
        /// T. Returns "Not defined" when the assembly has none.
        /// </summary>
        private string GetAssemblyAttribute<T>(Assembly assembly, Func<T, string> getValue)
            where T : Attribute
        {
            var attribute = (T?) assembly.GetCustomAttributes(typeof(T), false).FirstOrDefault();

            if (attribute != null) return getValue(attribute);

            return "Not defined";
        }

        private void StillWorking(object? state)
        {
            // Passing force true skips the base throttle, so every tick writes a line.
            Publish(true);
        }

        protected override void OnPublished()
        {
            base.OnPublished();

            // Double-checked locking creates the timer at most once. Later publishes, including
            // the timer's own, find it set and do nothing.
            if (_stillWorkingTimer == null)
            {
                lock (_syncObj)
                {
                    if (_stillWorkingTimer == null)
                    {
                        // The log text for this Publish call was built before OnPublished ran, so
                        // the banner goes out once. Every later publish writes this short line
                        // instead.
                        Message = $"==== Working {_appSessionGuid} ====";
                        // The first tick fires after 1 ms and then every 15 minutes.
                        _stillWorkingTimer = new Timer(StillWorking, null, TimeSpan.FromMilliseconds(1), _stillWorkingPeriod);
                    }
                }
            }
        }

        public override void Dispose()
        {
            _stillWorkingTimer?.Dispose();
            // This must be set before base.Dispose, because the base builds its finish line from
            // Message.
            Message = $"\r\n\r\n{_whiteSpace}===================== FINISHED =====================\r\n{_whiteSpace}AppSessionGUID: {_appSessionGuid}\r\n{_whiteSpace}===================== FINISHED =====================\r\n\r\n";
            base.Dispose();
            // The field is cleared only after base.Dispose. That method calls OnPublished again,
            // and a null timer at that point would start a new one.
            _stillWorkingTimer = null;
        }
    }
}
