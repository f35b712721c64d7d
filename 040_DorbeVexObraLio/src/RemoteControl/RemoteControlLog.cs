/*
 * Sends hub log lines to a file log named RemoteControl. WriteLine puts the connection ID and hub
 * name in front of the caller's format, then passes it with the original parameters to the log
 * method for that level.
 */
using VALSAFEN.Utils.Rc;
using DorbeVex.Common.Logging;
using Operations.Logger;


namespace DorbeVex.ObraLio.RemoteControl
{
    public class RemoteControlLog : IHubLog
    {
        public void WriteLine(int managedThreadID, string connectionID, string hubInternalName, HubLogLevel logLevel, string format, params object[] parameters)
        {
            // Only connectionID and hubInternalName are filled in here, and placeholders inside
            // format are left for the log call. Example: "c1", "Chat", "sent {0}" gives
            // "Status:<c1> [Chat]: sent {0}".
            string logMessage = string.Format("Status:<{0}> [{1}]: {2}", connectionID, hubInternalName, format);
            switch (logLevel)
            {
                case HubLogLevel.Debug:
                    s_log.Debug(logMessage, parameters);
                    break;
                case HubLogLevel.Error:
                    s_log.Error(logMessage, parameters);
                    break;
                case HubLogLevel.Fatal:
                    s_log.Fatal(logMessage, parameters);
                    break;
                case HubLogLevel.Info:
                    s_log.Info(logMessage, parameters);
                    break;
                case HubLogLevel.Warn:
                    s_log.Warn(logMessage, parameters);
                    break;
                // A level outside the five named cases is written at Debug rather than dropped.
                default:
                    s_log.Debug(logMessage, parameters);
                    break;
            }
        }


        #region Data Members

        private static readonly ILog s_log = LogManager.GetFileLog("RemoteControl");

        #endregion
    }
}
