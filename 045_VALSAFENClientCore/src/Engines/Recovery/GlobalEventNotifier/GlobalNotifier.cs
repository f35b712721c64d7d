using System;

namespace VALSAFEN.Client.Core.Engines.Recovery.GlobalEventNotifier
{
    /// <summary>
    /// The application's notifier of shared lifecycle moments (home page loaded, recovery started
    /// and finished); each moment is written to the log, where nothing else listens for it.
    /// </summary>
    public class GlobalNotifier : IGlobalNotifier
    {
        public void FireHomePageLoadedEvent()
        {
            SysLog.Info("Global event: home page loaded.");
        }

        public void FireRecoveryStarted()
        {
            SysLog.Info("Global event: recovery started.");
        }

        public void FireRecoveryFinished()
        {
            SysLog.Info("Global event: recovery finished.");
        }
    }
}
