/*
 * Listens to the client's job completed event and turns each handled notice for the filtered job
 * into a signal that Wait can block on. It subscribes in its constructor, so it is live once
 * built.
 */
using System;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools.Listeners
{
    public class JobSessionCompletedListener<T> : JobSessionListenerBase<T>
        where T : JobSessionContract
    {
        /// <summary>
        /// Auto-reset: one Set releases a single wait and then resets.
        /// </summary>
        private readonly AutoResetEvent _completedAre = new AutoResetEvent(false);

        public JobSessionCompletedListener(INorvolorClient client, Action<T> handler, bool waitForFilter = true)
            : base(client, handler, waitForFilter)
        {
            Subscribe();
        }


        protected override void OnHandled(T args)
        {
            base.OnHandled(args);
            // Signalled after the handler has returned, so a waiter sees its effects.
            _completedAre.Set();
        }

        public void Wait()
        {
            _completedAre.WaitOne();
        }

        public bool Wait(TimeSpan timeout)
        {
            return _completedAre.WaitOne(timeout);
        }

        protected sealed override void Subscribe()
        {
            Client.JobCompleted += Listen;
        }

        protected sealed override void Unsubscribe()
        {
            Client.JobCompleted -= Listen;
        }
    }
}
