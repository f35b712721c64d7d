/*
 * Listens to the client's job events notices and runs them through the shared filtering and
 * queuing of the listener base; it subscribes in its constructor.
 */
using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools.Listeners
{
    public class JobSessionEventsListener<T> : JobSessionListenerBase<T>
        where T : JobEventsContract
    {
        public JobSessionEventsListener(INorvolorClient client, Action<T> handler, bool waitForFilter = true)
            : base(client, handler, waitForFilter)
        {
            Subscribe();
        }

        protected sealed override void Subscribe()
        {
            Client.JobEvents += Listen;
        }

        protected sealed override void Unsubscribe()
        {
            Client.JobEvents -= Listen;
        }
    }
}
