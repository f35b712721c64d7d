/*
 * Runs the backup agent as a Windows service. OnStart asks for extra start time, sets up logging
 * and hands the slow work to a background task, so the start call returns quickly. That task
 * bootstraps folders and settings, sets COM security, then opens an ObraLioHost, retrying when
 * opening times out; a failure there is logged and the service stops itself. The host field is the
 * state shared by the start and stop paths: StopService closes it and sets it to null, so stop,
 * shutdown or dispose calls after the first find nothing to close. Messages go both to the log
 * file and to the Application event log.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Diagnostics;
using System.ServiceModel.Description;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using DorbeVex.Client.Library;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Service
{
    class AgentService : ServiceBase
    {
        /// <summary>
        /// Assigned to ServiceName, which must match the name the service was installed under.
        /// </summary>
        private const string serviceName = "Offsite Backup Service";
        /// <summary>
        /// Counts retries after the first timed-out open, not total opens: CreateHostWithRetry
        /// makes up to four opens.
        /// </summary>
        private const int openHostMaxAttempts = 3;
        /// <summary>
        /// Static and assigned only in StartService, so every other method that logs expects
        /// StartService to have run first.
        /// </summary>
        private static ILog log;

        /// <summary>
        /// Assigned only after an open succeeds and cleared by StopService; null means no host is
        /// running.
        /// </summary>
        ObraLioHost host;

        public AgentService()
        {
            ServiceName = serviceName;
            // Entries written by WriteEventLogEntry go to the Application log.
            EventLog.Log = "Application";
            // These Flags set whether or not to handle that specific 
            //  type of event. Set to true if you need it, false otherwise.
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
            // Pause and continue are accepted, but OnPause and OnContinue only log; the host keeps
            // serving calls.
            CanPauseAndContinue = true;
            CanShutdown = true;
            CanStop = true;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs after base disposal; it does nothing if OnStop or OnShutdown already closed the
            // host.
            StopService();
        }

        protected override void OnStart(string[] args)
        {
            // Gives the start 30 more seconds (30000 ms) before the control manager treats it as
            // hung.
            RequestAdditionalTime(30000);
            UnhandledExceptionsLogger.StartListenForUnhandledExceptions();

            base.OnStart(args);
            StartService();
        }

        public void StartService()
        {
            // Only quick setup runs on the start thread. InitializeService runs on a thread-pool
            // task, so StartService returns before the host is open, and errors from that task
            // never reach this catch.
            try
            {
                Bootstraper.SetupLogger(null, null);

                log = LogManager.GetLog<AgentService>();
                log.Info("Starting backup agent service...");
                // Environment.TickCount is milliseconds since the system started, so this shows
                // how soon after boot the service began.
                log.Info("System uptime is {0} ms.", Environment.TickCount);

                // delayed Initialization
                Task.Factory.StartNew(InitializeService);
                log.Info("Startup code finished. Service will be ready when delayed initialization completed.");
            }
            catch (Exception exc)
            {
                if (log != null) log.Error(exc, "Cannot start Backup Agent Service.");
                WriteEventLogEntry(string.Format("Cannot start Backup Agent Service. See .log file for more details. - {0}", exc.Message),
                    EventLogEntryType.Error);
                // Rethrowing makes OnStart fail, so the start is reported as failed.
                throw;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: bootstrap, COM security, then the host. Bootstrap and
        /// SetupVssSecurityAccess log and swallow their own errors, so in practice only a failure
        /// to open the host reaches the catch below.
        /// </summary>
        private void InitializeService()
        {
            try
            {
                log.Info("Starting service delayed initialization...");
                WriteEventLogEntry("Starting service delayed initialization...", EventLogEntryType.Information);

                // Perform bootstrap
                ServiceBootstrapper.Bootstrap();
                
                // setup permissions for VSS service
                VssSecurity.SetupVssSecurityAccess();

                // Open service host
                CreateHostWithRetry();

                log.Info("Service initialized.");
                WriteEventLogEntry("Service initialized.", EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to initialize service - will be stopped.");
                var message = string.Format("Failed to initialize service - {0}. See *.log file for details", e.Message);
                WriteEventLogEntry(message, EventLogEntryType.Error);
                // Stop() leads to OnStop, where StopService does nothing if host was never
                // assigned.
                Stop();
            }
        }

        /// <summary>
        /// Retries at once, with no delay, and only on TimeoutException; any other exception closes
        /// the partly opened host and propagates. Trace: timeouts on opens 1 to 3 raise tryCount to
        /// 1, 2 and 3 and log 2, 1 and 0 attempts left; a fourth timeout finds tryCount equal to 3,
        /// so it logs and rethrows to InitializeService.
        /// </summary>
        private void CreateHostWithRetry()
        {
            var openHostCompleted = false;
            var tryCount = 0;
            while (!openHostCompleted)
            {
                ObraLioHost tempHost = null;
                try
                {
                    tempHost = new ObraLioHost(log);
                    tempHost.OpenHost();
                    // Assigned only after OpenHost succeeds, so host never refers to a half-opened
                    // instance.
                    host = tempHost;

                    openHostCompleted = true;
                }
                catch (System.TimeoutException tex)
                {
                    if (tryCount < openHostMaxAttempts)
                    {
                        tryCount++;
                        var attemptsLeft = openHostMaxAttempts - tryCount;
                        log.Info("Failde to opoen host - {0}. Will retry. {1} attempt(s) remains.", tex.Message, attemptsLeft);
                    }
                    else
                    {
                        log.Info("Could not open host after {0} attempts.", openHostMaxAttempts);
                        throw;
                    }

                    // Closes the failed instance before the next iteration builds a new one.
                    if (tempHost != null) tempHost.CloseHost();
                }
                catch (Exception)
                {
                    if (tempHost != null) tempHost.CloseHost();
                    throw;
                }
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            StopService();
        }

        public void StopService()
        {
            try
            {
                if (host != null)
                {
                    ServiceReportInfo("Stopping backup agent service host...");
                    host.CloseHost();
                    host = null;
                    ServiceReportInfo("Stopped.");
                }
            }
            catch (Exception exc)
            {
                { log.Error(exc, "Cannot stop Backup Agent Service."); }
                // The error is reported, not rethrown, so a failing close does not break stop,
                // shutdown or dispose.
                WriteEventLogEntry(string.Format("Cannot stop Backup Agent Service. See .log file for more details. - {0}", exc.Message),
                    EventLogEntryType.Error);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            try
            {
                { log.Info("Pausing backup agent service host..."); }
                WriteEventLogEntry("Pausing backup agent service host...", EventLogEntryType.Information);

                { log.Info("Paused."); }
                WriteEventLogEntry("Paused.", EventLogEntryType.Information);
            }
            catch (Exception exc)
            {
                { log.Error(exc, "Cannot pause Backup Agent Service."); }
                WriteEventLogEntry(string.Format("Cannot pause Backup Agent Service. See .log file for more details. - {0}", exc.Message),
                    EventLogEntryType.Error);
            }
        }

        protected override void OnContinue()
        {
            base.OnContinue();
            try
            {
                { log.Info("Resuming backup agent service host..."); }
                WriteEventLogEntry("Resuming backup agent service host...", EventLogEntryType.Information);

                { log.Info("Resumed."); }
                WriteEventLogEntry("Resumed.", EventLogEntryType.Information);
            }
            catch (Exception exc)
            {
                { log.Error(exc, "Cannot resume Backup Agent Service."); }
                WriteEventLogEntry(string.Format("Cannot resume Backup Agent Service. See .log file for more details. - {0}", exc.Message),
                    EventLogEntryType.Error);
            }
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
            StopService();
        }

        /// <summary>
        /// Power and session events are enabled in the constructor but only passed on to the base
        /// class.
        /// </summary>
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
        }

        #region Helper

        /// <summary>
        /// Sends the message to both the log file and the event log; StopService uses it.
        /// </summary>
        private void ServiceReportInfo(string infoMsg)
        {
            { log.Info(infoMsg); }
            WriteEventLogEntry(infoMsg, EventLogEntryType.Information);
        }

        private void ServiceReportError(string errorMsg, Exception ex)
        {
            { log.Error(ex, errorMsg); }
            WriteEventLogEntry(string.Format("{0} {1} - see .log file for more details.", errorMsg, ex.Message), EventLogEntryType.Error);
        }

        /// <summary>
        /// A failure to write to the event log becomes a warning in the log file, so reporting
        /// errors do not abort start, stop or initialization.
        /// </summary>
        private void WriteEventLogEntry(string message, EventLogEntryType type)
        {
            try
            {
                EventLog.WriteEntry(message, type);
            }
            catch (Exception e)
            {
                log.Warn("Cannot write event log entry. Type: {0}, Message: {1}. {2}", type, message, e.Message);
            }
        }

        #endregion

    }
}
