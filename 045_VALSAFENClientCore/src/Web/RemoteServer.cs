/*
 * Base for clients of one remote server: it holds the credentials, an optional proxy and the
 * IWebBinding that supplies service endpoints. Subclasses run web calls through CallWebWithRetry,
 * which passes the bound URL and the proxy to a WebExecutor and opens a service channel inside the
 * executor's delegate. OnMaintenanceStarted and OnMaintenanceCompleted publish a
 * MaitenanceStateMessage on the current thread.
 */
using System;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Contracts.Shared;
using Operations;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    ///     Base class for remote servers.
    /// </summary>
    public abstract class RemoteServer : Logged, IRemoteServer
    {
        #region Properties

        public abstract string ServerName { get; }

        public Credentials Credentials
        {
            get { return _credentials; }
        }

        public System.Net.IWebProxy Proxy { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Null credentials are rejected by the guard; a null web falls back to the shared
        /// WS.Binding.
        /// </summary>
        protected RemoteServer(Credentials credentials, IWebBinding web)
        {
            Guard.AgainstNull(credentials, nameof(credentials));
            _credentials = credentials;
            Web = web ?? WS.Binding;
        }

        #endregion

        #region Helper methods

        protected void OnMaintenanceStarted()
        {
            CaliburnExt.PublishOnCurrentThread(new MaitenanceStateMessage(MaitenanceStateMessage.States.Started));
        }

        protected void OnMaintenanceCompleted()
        {
            CaliburnExt.PublishOnCurrentThread(new MaitenanceStateMessage(MaitenanceStateMessage.States.Completed));
        }

        protected TResult CallWebWithRetry<TService, TResult>(WebExecutor executor, Func<TService, TResult> call)
        {
            return executor.Execute(
                Web.Url<TService>(),
                Proxy,
                () =>
                {
                    // Each time the executor runs the delegate, a new service is created and
                    // disposed. Registering Abort on the cancellation token lets a cancel stop an
                    // in-flight call, and the registration is released before the service is
                    // disposed.
                    using (IWebService<TService> service = Web.Init<TService>())
                    using (executor.Cancel.Register(service.Abort))
                        return call(service.Channel);
                });
        }

        #endregion

        #region Fields

        private readonly Credentials _credentials;

        protected readonly IWebBinding Web;

        #endregion
    }
}
