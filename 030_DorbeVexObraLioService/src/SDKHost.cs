/*
 * Hosts one SdkServer, built from the injected job runner and the given cross-host context, as a
 * WCF service that exposes INorvolorSdk at Urls.SDKUrl. OpenHost builds the host, makes faults
 * carry exception details, adds the endpoint, opens it and keeps the server in _sdk once the host
 * reports Opened. CloseHost shuts the host down and disposes that server, and the fault and
 * closing handlers log and then detach themselves.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

using JetBrains.Annotations;

using Operations.Logger;

using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.SDK.Jobs;

using VALSAFEN.SDK.Contracts;

namespace DorbeVex.ObraLio.Service
{
    public class SdkHost : IServiceHost
    {
        private readonly ILog _log;
        
        private ServiceHost _serviceHost;
        private SdkServer _sdk;

        private readonly IJobRunner _jobRunner;

        public SdkHost([NotNull] IJobRunner jobRunner, [NotNull] ILog log)
        {
            _jobRunner = Guard.AgainstNull(jobRunner, "jobRunner");
            _log = Guard.AgainstNull(log, "log");
        }

        public void OpenHost(ICrossHostContext crossHostContext)
        {
            var sdk = new SdkServer(_jobRunner, crossHostContext);

            // Passing an instance makes WCF serve every call with this one SdkServer object.
            _serviceHost = new ServiceHost(sdk);
            _serviceHost.Closing += ServiceHostClosing;
            _serviceHost.Faulted += ServiceHostFaulted;

            // Exception details end up switched on either way: the behavior is added when absent,
            // or the existing one is updated.
            ServiceDebugBehavior debug = _serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();

            if (debug == null)
            {
                _serviceHost.Description.Behaviors.Add(new ServiceDebugBehavior
                {
                    IncludeExceptionDetailInFaults = true
                });
            }
            else
            {
                if (debug.IncludeExceptionDetailInFaults == false)
                    debug.IncludeExceptionDetailInFaults = true;
            }


            _serviceHost.AddServiceEndpoint(typeof(INorvolorSdk), AgentBinding.CreateBinding(), Urls.SDKUrl);

            _log.Info("Opening pipe host...");
            _serviceHost.Open();
            _log.Info("Ok");

            // Polls every 10 ms until the host's state reads Opened.
            while (_serviceHost.State != CommunicationState.Opened)
            {
                _log.Debug("Waiting...");
                Thread.Sleep(10);
            }

            _log.Info("Pipe host opened");

            _sdk = sdk;
        }

        public void CloseHost()
        {
            if (_serviceHost != null)
            {
                // Calling Close on a faulted WCF host throws, so a faulted host is aborted
                // instead, and errors from a normal Close are only logged.
                if (_serviceHost.State == CommunicationState.Faulted)
                    _serviceHost.Abort();
                else
                {
                    try
                    {
                        _serviceHost.Close();
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex);
                    }
                }
                // Clearing the field makes a repeated CloseHost call do nothing.
                _serviceHost = null;

                // _sdk is null if OpenHost failed before assigning it.
                if (_sdk != null)
                    _sdk.Dispose();
                _sdk = null;
            }
        }
        
        private void ServiceHostFaulted(object sender, EventArgs e)
        {
            // Detaching first keeps this handler from running again for the same host.
            _serviceHost.Faulted -= ServiceHostFaulted;
            _serviceHost.Abort();
            _log.Error("ServiceHost Faulted!");
        }

        private void ServiceHostClosing(object sender, EventArgs e)
        {
            _serviceHost.Closing -= ServiceHostClosing;
            _log.Warn("ServiceHost is Closing");
        }
    }
}
