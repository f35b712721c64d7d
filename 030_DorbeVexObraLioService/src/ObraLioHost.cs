/*
 * Hosts one agent object behind a WCF endpoint for the agent contract at the upload agent address
 * and manages its lifetime. OpenHost builds a fresh agent and service host, turns on exception
 * details in faults, adds a per-endpoint hook that sets the application culture on the calling
 * thread, opens the host, and then initializes the agent with the job runner on a background task.
 * CloseHost shuts the agent down, closes or aborts the host, and waits a bounded time for the
 * agent to uninitialize. A fault closes the host and reopens it with the context saved by the last
 * OpenHost.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using Operations.Logger;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.SDK.Jobs;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Service
{
    public class ObraLioHost: IServiceHost
    {
        #region Fields

        private readonly ILog _log;
        private ServiceHost _serviceHost;
        private Agent _agent;
        /// <summary>
        /// Kept so that a reopen after a fault can pass the same context back to OpenHost.
        /// </summary>
        private ICrossHostContext _crossHostContext;
        private readonly IJobRunner _jobRunner;

        #endregion

        #region Construction

        public ObraLioHost( IJobRunner jobRunner, ILog log )
        {
            _jobRunner = jobRunner.AgainstNull(nameof(jobRunner));
            _log = log.AgainstNull( nameof(log));
        }

        #endregion

        public void OpenHost(ICrossHostContext crossHostContext)
        {
            _crossHostContext = crossHostContext;

            var backupStatusWatcher = new BackupPowerStatusWatcher();
            var agent = new Agent( crossHostContext, backupStatusWatcher);
            _serviceHost = new ServiceHost(agent);
            _serviceHost.Closing += ServiceHostClosing;
            _serviceHost.Faulted += ServiceHostFaulted;

            // Makes sure fault messages sent to callers carry exception details, whether or not
            // configuration has already added this behavior.
            var debug = _serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                _serviceHost.Description.Behaviors.Add( new ServiceDebugBehavior { IncludeExceptionDetailInFaults = true } );
            }
            else if (!debug.IncludeExceptionDetailInFaults)
            {
                debug.IncludeExceptionDetailInFaults = true;
            }

            _serviceHost.AddServiceEndpoint( typeof( IAgent ), AgentBinding.CreateBinding(), Urls.UploadAgentUrl);

            // Covers every endpoint in the description, including any added from configuration,
            // not only the one added above.
            foreach( ServiceEndpoint endpoint in _serviceHost.Description.Endpoints )
            {
                endpoint.Behaviors.Add( new ServerHookBehavior( LocalizationManager.SetAppCultureToCurrentThread ) );
            }

            _log.Info("Opening pipe host...");
            _serviceHost.Open();
            _log.Info("Ok");

            // Polls every 10 ms until the host reports Opened.
            while ( _serviceHost.State != CommunicationState.Opened )
            {
                _log.Debug( "Waiting...");
                Thread.Sleep( 10 );
            }
            _log.Info( "Pipe host opened" );
            // Stored only after the host is open, so CloseHost shuts down and uninitializes an
            // agent only when an open got this far.
            _agent = agent;
            // OpenHost returns before this initialization finishes, so the agent may not be ready
            // when the host is already accepting calls.
            Task.Factory.StartNew(() =>
            {
                _agent.Initialize(_jobRunner);
            });
        }

        public void CloseHost()
        {
            var serviceHost = _serviceHost;
            if(serviceHost != null)
            {
                _agent?.ServiceShutDown();

                // Handlers are detached first so that an intended close does not log the Closing
                // warning and a fault during close does not start a reopen.
                serviceHost.Closing -= ServiceHostClosing;
                serviceHost.Faulted -= ServiceHostFaulted;
                // WCF throws when Close is called on a faulted communication object, so a faulted
                // host is aborted instead.
                if ( serviceHost.State == CommunicationState.Faulted )
                {
                    serviceHost.Abort();
                }
                else
                {
                    try
                    {
                        _log.Debug( "Closing host started");
                        serviceHost.Close();
                        _log.Debug( "Closing host finished");
                    }
                    catch( Exception e )
                    {
                        _log.Error( e );
                    }
                }
                _serviceHost = null;
                if(_agent != null)
                {
                    _log.Debug( "Uninitializing agent");
                    // Waits up to 30000 ms; if the agent has not finished by then, the result is
                    // logged as false and closing continues without waiting further.
                    bool completedOnTimeout = Task.Factory.StartNew(_agent.Uninitialize).Wait(30000);
                    _log.Debug("Uninitializing agent competed within period: {0}", completedOnTimeout);
                }
                _agent = null;
            }
        }

        /// <summary>
        /// Recovery runs on the thread that raised the fault and reuses the saved cross-host
        /// context.
        /// </summary>
        private void ServiceHostFaulted(object sender, EventArgs e)
        {
            _log.Error("Service host faulted.");
            ReopenHost();
        }

        private void ReopenHost()
        {
            _log.Info("Reopening service host..");

            CloseHost();
            OpenHost(_crossHostContext);
        }

        private void ServiceHostClosing(object sender, EventArgs e)
        {
            _log.Warn("ServiceHost is Closing");
        }
    }
}
