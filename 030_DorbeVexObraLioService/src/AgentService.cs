/*
 * Runs the backup agent as a Windows service. Start-up sets process-wide globals, logging and
 * settings synchronously, then hands the slow part of initialization to a background task so the
 * start request returns quickly. That task builds one job runner shared by the agent host and the
 * SDK host, opens both hosts with retries on timeouts, and then opens the remote-control
 * connections. Stop, shutdown and disposal all reach StopService, which closes the connections and
 * hosts and disposes the shared context. Both hosts receive the same cross-host context, which is
 * built from one event bus and one callback manager.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading.Tasks;
using DorbeVex.ObraLio.RemoteControl;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Events.EventBus;
using Global = VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;
using Operations.Settings;
using Context = System.Context;

namespace DorbeVex.ObraLio.Service
{
    internal sealed class AgentService : ServiceBase
    {
        #region Fields

        private const string DefaultServiceName = "Offsite Backup Service";
        /// <summary>
        /// Static and null until StartService assigns it after logger setup, which is why the
        /// start-up catch uses a null-conditional call.
        /// </summary>
        private static ILog _log;
        private IServiceHost _sdkHost;
        private IServiceHost _host;
        /// <summary>
        /// Created once in the constructor and passed to every host through OpenHost, so the agent
        /// host and the SDK host share the same event bus and callback manager.
        /// </summary>
        private readonly ICrossHostContext _crossHostContext;
        private readonly IEventBus _eventBus = new EventBus();
        private AppWorkingOperation _appWorkingOperation;
        /// <summary>
        /// Shared by the cross-host context and by the job runner built in InitializeService.
        /// </summary>
        private readonly CallbackManager _sdkCallbackManager;
        private VALSAFEN.Client.Core.SDK.Jobs.IJobRunner _jobRunner;
        private IRemoteControlManager _remoteControlManager;
        /// <summary>
        /// Retries allowed after the first timed-out open, so with 3 a host factory can run up to
        /// four times before the timeout propagates.
        /// </summary>
        private const int OpenHostMaxAttempts = 3;

        #endregion

        #region Construction

        public AgentService()
        {
            // ServiceBase dispatches control requests by this name, so it has to match the name
            // the service is installed under.
            ServiceName = DefaultServiceName;
            EventLog.Log = "Application";
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
            CanPauseAndContinue = true;
            CanShutdown = true;
            CanStop = true;
            _sdkCallbackManager = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
            _crossHostContext = new CrossHostContext(_eventBus, _sdkCallbackManager);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs StopService after the base disposal, so disposing also closes any host still open;
        /// the null checks there make a call after OnStop skip hosts already closed.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
            StopService();
        }

        protected override void OnStart( string[] args )
        {
            // The accessor lambda reads _log when called, not now, because _log is still null
            // until StartService assigns it.
            _appWorkingOperation = new AppWorkingOperation(()=>_log);

            Design.Mode = false;
            // Asks the service control manager for 30000 ms more before it treats the start as
            // hung.
            RequestAdditionalTime(30000);
            UnhandledExceptionsLogger.StartListenForUnhandledExceptions();

            base.OnStart( args );
            StartService();
        }

        public void StartService()
        {
            try
            {
                // Console mode (-d) starts here without OnStart, which builds the working operation
                // and leaves design mode.
                _appWorkingOperation = _appWorkingOperation ?? new AppWorkingOperation(() => _log);
                Design.Mode = false;
                AlphaFSResolver.Resolve();

                // Schedule new start in case of any problem
                BackupScheduler.ScheduleObraLioServiceStart();

                Bootstrapper.SetupLogger();
                Global.FileSystemCache = FileSystemCache.Instance;
                Global.FileSystemProviderFactory = new FileSystemProviderFactory();

                Operation.Settings = new OperationsSettingsVALSAFEN();
                // From here on _log is non-null, which the background initialization and stop code
                // rely on.
                _log = Context.I.LogManager.GetLog<AgentService>();

                _appWorkingOperation.Publish();
                // The configured value is in minutes; for example 15 gives a 15-minute statistics
                // period.
                _appWorkingOperation.SetLogStatisticsPeriod(TimeSpan.FromMinutes(Config.Instance.WriteStatisticsEveryMinutes));

                _log.Info("Starting backup agent service...");
                // TickCount counts milliseconds since system start, so a small value shows the
                // service started soon after boot.
                _log.Info("System uptime is {0} ms.", Environment.TickCount);

                // Exceptions thrown on this task are handled inside InitializeService, not by the
                // catch below.
                Task.Factory.StartNew(InitializeService);

                _log.Info("Startup code finished. Service will be ready when delayed initialization completed.");
            }
            catch( Exception e )
            {
                // _log is still null if the failure happened before it was assigned.
                _log?.Error( e, "Cannot start Backup Agent Service." );
                WriteEventLogEntry( "Cannot start Backup Agent Service. See .log file for more details. - " + e.Message, EventLogEntryType.Error );
                // Releases whatever was opened so far, then rethrows so the start is reported as
                // failed.
                StopService();
                throw;
            }
        }

        /// <summary>
        /// Builds the shared job runner, bootstraps, then opens the agent host before the SDK host, and
        /// then the remote-control connections.
        /// On any failure it calls Stop(), which reaches OnStop and closes whichever host did open.
        /// </summary>
        private void InitializeService()
        {
            try
            {
                // One runner serves both hosts, so jobs from either side go through the same
                // callback manager and agent event bus.
                _jobRunner = new VALSAFEN.Client.Core.SDK.Jobs.JobRunner(_sdkCallbackManager, new VALSAFEN.Client.Core.SDK.Jobs.JobFactory(_crossHostContext.AgentEventBus));
                _log.Info("Starting service delayed initialization...");
                WriteEventLogEntry("Starting service delayed initialization...", EventLogEntryType.Information);

                ServiceBootstrapper.Bootstrap();
                VssSecurity.SetupVssSecurityAccess();

                // The agent host opens first; if it throws, the SDK host is never created and the
                // catch below stops the service.
                _host = CreateHostWithRetry(() => new ObraLioHost(_jobRunner, _log));
                _sdkHost = CreateHostWithRetry(() =>new SdkHost(_jobRunner, _log));

                // The hub's scripts run through the SDK host, so the connections open after it.
                _remoteControlManager = new RemoteControlManager(ApplicationSettings.UrlRemoteControlHub, Global.AccountRepository, Global.AuthServiceFactory.Create());
                _remoteControlManager.OpenConnections();

                _log.Info("Service initialized.");
                WriteEventLogEntry("Service initialized.", EventLogEntryType.Information);
            }
            catch( Exception e )
            {
                _log.Error( e, "Failed to initialize service - will be stopped." );
                string message = "Failed to initialize service - " + e.Message + ". See *.log file for details";
                WriteEventLogEntry(message, EventLogEntryType.Error);
                Stop();
            }
        }

        /// <summary>
        /// Calls the factory and opens the new host. A TimeoutException is retried with a fresh
        /// instance; any other exception closes that instance and propagates. Trace with steady
        /// timeouts: retries log 2, 1 and 0 remaining, then the fourth timeout logs the give-up
        /// message and rethrows.
        /// </summary>
        private IServiceHost CreateHostWithRetry(Func<IServiceHost> factory)
        {
            int attempts = 0;
            IServiceHost host;
            while(true)
            {
                // Reset on each pass so that a failing factory call does not leave the previous
                // attempt's host to be closed a second time.
                host = null;
                try
                {
                    host = factory();
                    host.OpenHost(_crossHostContext);
                    return host;
                }
                catch(System.TimeoutException te)
                {
                    if(attempts < OpenHostMaxAttempts)
                    {
                        attempts++;
                        int remain = (OpenHostMaxAttempts - attempts);
                        _log.Info("Failed to open host - {0}. Will retry. {1} attempt(s) remains.", te.Message, remain);
                    }
                    else
                    {
                        _log.Info("Could not open host after {0} attempts.", OpenHostMaxAttempts);
                        throw;
                    }
                    // The instance that timed out is closed before the loop asks the factory for a
                    // new one.
                    if( host != null )
                    {
                        host.CloseHost();
                    }
                    continue;
                }
                catch( Exception )
                {
                    if( host != null )
                    {
                        host.CloseHost();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// The working operation is disposed after StopService and then cleared, so a later
        /// StartService in the same process builds a new one through its null-coalescing
        /// assignment.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            StopService();

            _appWorkingOperation.Dispose();
            _appWorkingOperation = null;
        }

        /// <summary>
        /// The remote-control connections close before either host. Each field is cleared once
        /// closed, so repeat calls skip it. Failures are logged and written to the event log but
        /// not rethrown, and the shared context is disposed in every case.
        /// </summary>
        public void StopService()
        {
            try
            {
                if (_remoteControlManager != null)
                {
                    _remoteControlManager.CloseConnections();
                    _remoteControlManager = null;
                }
                if (_host != null)
                {
                    ServiceReportInfo("Stopping backup agent service host...");
                    _host.CloseHost();
                    _host = null;
                    ServiceReportInfo("Stopped.");
                }
                if(_sdkHost != null)
                {
                    _sdkHost.CloseHost();
                    _sdkHost = null;
                }
            }
            catch( Exception e )
            {
                _log.Error( e, "Cannot stop Backup Agent Service." );
                WriteEventLogEntry( "Cannot stop Backup Agent Service. See .log file for more details. - " + e.Message, EventLogEntryType.Error );
            }
            finally
            {
                ((IDisposable)Context.I).Dispose();
            }
        }

        /// <summary>
        /// Only reports to the log and event log; neither host nor the remote-control connections
        /// are touched.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            try
            {
                _log.Info( "Pausing backup agent service host..." );
                WriteEventLogEntry( "Pausing backup agent service host...", EventLogEntryType.Information );

                _log.Info( "Paused." );
                WriteEventLogEntry( "Paused.", EventLogEntryType.Information );
            }
            catch( Exception e )
            {
                _log.Error( e, "Cannot pause Backup Agent Service." );
                WriteEventLogEntry( "Cannot pause Backup Agent Service. See .log file for more details. - " + e.Message, EventLogEntryType.Error );
            }
        }

        /// <summary>
        /// Like OnPause, this only reports and changes no host state.
        /// </summary>
        protected override void OnContinue()
        {
            base.OnContinue();

            try
            {
                _log.Info( "Resuming backup agent service host..." );
                WriteEventLogEntry( "Resuming backup agent service host...", EventLogEntryType.Information );

                _log.Info( "Resumed." );
                WriteEventLogEntry( "Resumed.", EventLogEntryType.Information );
            }
            catch( Exception e )
            {
                _log.Error( e, "Cannot resume Backup Agent Service." );
                WriteEventLogEntry( "Cannot resume Backup Agent Service. See .log file for more details. - " + e.Message, EventLogEntryType.Error );
            }
        }

        /// <summary>
        /// System shutdown closes the connections and hosts but, unlike OnStop, does not dispose
        /// the working operation.
        /// </summary>
        protected override void OnShutdown()
        {
            base.OnShutdown();
            StopService();
        }

        protected override bool OnPowerEvent( PowerBroadcastStatus powerStatus )
        {
            // Returns the base result unchanged, so power events get the default handling.
            return base.OnPowerEvent( powerStatus );
        }

        protected override void OnSessionChange( SessionChangeDescription changeDescription )
        {
            base.OnSessionChange( changeDescription );
        }

        private void ServiceReportInfo( string infoMsg )
        {
            _log.Info( infoMsg );
            WriteEventLogEntry( infoMsg, EventLogEntryType.Information );
        }

        /// <summary>
        /// The event log text gets only the exception message, while the full exception goes to the
        /// log.
        /// </summary>
        private void ServiceReportError( string errorMsg, Exception ex )
        {
            _log.Error( ex, errorMsg );
            WriteEventLogEntry( errorMsg + " " + ex.Message + " - see .log file for more details.", EventLogEntryType.Error );
        }

        /// <summary>
        /// Event log write failures are logged as warnings and swallowed, so reporting never aborts
        /// start, stop, pause or resume handling.
        /// </summary>
        private void WriteEventLogEntry( string message, EventLogEntryType type )
        {
            try
            {
                EventLog.WriteEntry( message, type );
            }
            catch( Exception e )
            {
                _log.Warn( "Cannot write event log entry. Type: {0}, Message: {1}. {2}", type, message, e.Message );
            }
        }

        #endregion
    }
}
