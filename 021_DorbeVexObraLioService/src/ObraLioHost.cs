/*
 * Owns one WCF ServiceHost around a single Agent instance. OpenHost builds and opens the host,
 * then starts the agent's initialization on a background task. CloseHost shuts the agent down,
 * closes or aborts the host and waits for the agent to uninitialize. If the host faults while
 * running, the Faulted handler closes everything and opens a fresh host and agent. OpenHost
 * overwrites serviceHost and agent, so it expects a closed instance; CloseHost does nothing when
 * serviceHost is null.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using System.ServiceModel.Description;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using DorbeVex.Client.Library;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Common;

namespace DorbeVex.ObraLio.Service
{
    public class ObraLioHost
    {
        private readonly ILog log;
        private ServiceHost serviceHost;
        /// <summary>
        /// Assigned only after the host is open, so CloseHost skips agent shutdown if opening
        /// failed.
        /// </summary>
        private Agent agent;

        public ObraLioHost(ILog log)
        {
            if (log == null) throw new ArgumentNullException("log");
            this.log = log;
        }

        public void OpenHost()
        {
            var srv = new Agent();
            // Passing an instance makes WCF serve every call with this one Agent object.
            serviceHost = new ServiceHost(srv);

            serviceHost.Closing += ServiceHostClosing;
            serviceHost.Faulted += ServiceHostFaulted;

            var debugBehavior = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debugBehavior == null)
            {
                // Exceptions thrown by the agent reach clients inside faults, with their details.
                serviceHost.Description.Behaviors.Add(new ServiceDebugBehavior { IncludeExceptionDetailInFaults = true });
            }
            else if (!debugBehavior.IncludeExceptionDetailInFaults)
            {
                debugBehavior.IncludeExceptionDetailInFaults = true;
            }

            serviceHost.AddServiceEndpoint(typeof(IAgent), AgentBinding.CreateBinding(), Urls.UploadAgentUrl);

            // add behavior to all endpoints
            foreach (var ep in serviceHost.Description.Endpoints)
            {
                // Each endpoint gets a hook built from
                // LocalizationManager.SetAppCultureToCurrentThread.
                ep.Behaviors.Add(new ServerHookBehavior(LocalizationManager.SetAppCultureToCurrentThread));
            }

            log.Info("Opening pipe host...");
            serviceHost.Open();
            
            log.Info("Ok");
            // Open is synchronous, so this 10 ms poll normally exits at once; it has no timeout.
            while (serviceHost.State != CommunicationState.Opened)
            {
                log.Debug("Waiting...");
                System.Threading.Thread.Sleep(10);
            }
            log.Info("Pipe host opened");

            agent = srv;

            // OpenHost returns while the agent may still be initializing.
            Task.Factory.StartNew(agent.Initialize);
        }

        public void CloseHost()
        {
            if (serviceHost != null)
            {
                // Stop agent
                var a = agent;
                // The agent is told to shut down before the host closes.
                if (a != null) a.ServiceShutDown();

                // Close host
                serviceHost.Closing -= ServiceHostClosing;
                serviceHost.Faulted -= ServiceHostFaulted;

                // Close throws on a faulted host, so a faulted host is aborted instead.
                if (serviceHost.State == CommunicationState.Faulted)
                {
                    serviceHost.Abort();
                }
                else
                {
                    try
                    {
                        log.Debug("Closing host started");
                        // Close errors are logged and swallowed so that agent uninitialization
                        // below still runs.
                        serviceHost.Close();
                        log.Debug("Closing host finished");
                    }
                    catch (Exception exc)
                    {
                        log.Error(exc);
                    }
                }

                serviceHost = null;

                // Wait to complete
                a = agent;
                if (a != null)
                {
                    log.Debug("Uninitializing agent");
                    // Waits at most 30 s (30000 ms); on timeout it logs false and moves on while
                    // the task keeps running.
                    var completed = Task.Factory.StartNew(a.Uninitialize).Wait(30000);
                    log.Debug("Uninitializing agent competed within period: {0}", completed);
                }

                agent = null;
            }
        }

        private void ServiceHostFaulted(object sender, EventArgs e)
        {
            log.Error("Service host faulted.");
            ReopenHost();
        }

        /// <summary>
        /// CloseHost unhooks the handlers and stops the old host before OpenHost builds a new host
        /// and agent.
        /// </summary>
        private void ReopenHost()
        {
            log.Info("Reopening service host..");

            CloseHost();
            OpenHost();
        }

        private void ServiceHostClosing(object sender, EventArgs e)
        {
            log.Warn("ServiceHost is Closing");
        }
    }
}
