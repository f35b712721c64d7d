using System;
using System.Collections.Concurrent;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;

namespace VALSAFEN.SDK.Tools.Listeners
{
    /// <summary>
    /// Passes client notices of type T to a handler. With waitForFilter, notices that arrive before
    /// a job id is set are queued, then replayed for the matching job when the id is first set.
    /// </summary>
    public abstract class JobSessionListenerBase<T> : IDisposable
        where T : JobSessionContract
    {
        /// <summary>
        /// Handler to call on event. Will set to null after disposing this listener to be sure that no handlers called after disposing object
        /// </summary>
        private Action<T> _handler;
        private readonly bool _waitForFilter;
        /// <summary>
        /// The queue is concurrent because notices may be enqueued on a callback thread while
        /// FilterJobId drains it on another.
        /// </summary>
        private readonly ConcurrentQueue<T> _delayedEvents = new ConcurrentQueue<T>();
        private string _filterJobId;
        private readonly object _sync = new object();

        protected JobSessionListenerBase(INorvolorClient client, Action<T> handler, bool waitForFilter = true)
        {
            Client = client;
            _handler = handler;
            _waitForFilter = waitForFilter;
        }

        public string ErrorMessage { get; private set; }

        public string FilterJobId
        {
            get => _filterJobId; set
            {
                lock (_sync)
                {
                // The replay happens only on the first switch from empty to a non-empty id, and
                // only while a handler is still set.
                if (_waitForFilter && string.IsNullOrEmpty(_filterJobId)
                  && !string.IsNullOrEmpty(value)
                  && _handler != null)
                {
                    while (_delayedEvents.TryDequeue(out var session))
                    {
                        // Queued notices for other jobs are dropped, not kept.
                        if (session.JobId == value)
                        {
                            // An error from a failed queued notice of this job is recorded, and
                            // the last such notice wins.
                            if (session.State == SessionStateContract.Failed
                                && !String.IsNullOrEmpty(session.ErrorMessage))
                                ErrorMessage = session.ErrorMessage;
                            _handler.Invoke(session);
                            OnHandled(session);
                        }
                    }
                }
                // Set after the drain, so Listen goes on queuing until the replay ends.
                _filterJobId = value;
                }
            }
        }

        protected INorvolorClient Client { get; private set; }

        /// <summary>
        /// Subscribe listener to SDK event
        /// </summary>
        protected abstract void Subscribe();

        /// <summary>
        /// Unsubscribe listener from SDK event
        /// </summary>
        protected abstract void Unsubscribe();

        /// <summary>
        /// Releasing resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releasing resources
        /// </summary>
        /// <param name="disposing">False - called from desctructor, true - Calling user</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // Unsubscribing from SDK and cleaning up  handler
            Unsubscribe();
            _handler = null;
        }

        protected virtual void Listen(JobSessionContract args)
        {
            // Notices of another contract type are ignored.
            if (!(args is T args_)) return;

            // If handler is null - there is no point to handle event
            if (_handler == null)
                return;

            var jobId = FilterJobId;

            // Checking if FilterJobId is already defined:
            if (string.IsNullOrEmpty(jobId))
            {
                // If not - checking if this listener must wait new job id (actual only in case when we first create session object)
                if (_waitForFilter)
                {
                    // Held until FilterJobId is set; if it is never set, they are never handled.
                    lock (_sync)
                    {
                        if (string.IsNullOrEmpty(FilterJobId))
                        {
                            _delayedEvents.Enqueue(args_);
                            return;
                        }
                    }
                    // The id was set meanwhile; handle the notice against it.
                    Listen(args);
                    return;
                }

                // With no filter and no waiting, every notice of type T is handled, whatever its
                // job.
                if (args.State == SessionStateContract.Failed && !String.IsNullOrEmpty(args.ErrorMessage))
                    ErrorMessage = args.ErrorMessage;

                // Handling event
                _handler.Invoke(args_);
                OnHandled(args_);
                return;
            }

            // Else - if FilterJobId is defined - we need to filter all events that is nort owned by tracking job and handle all others
            if (jobId == args_.JobId)
            {
                if (args.State == SessionStateContract.Failed && !String.IsNullOrEmpty(args.ErrorMessage))
                    ErrorMessage = args.ErrorMessage;

                // Handling event
                _handler.Invoke(args_);
                OnHandled(args_);
            }
        }

        /// <summary>
        /// Called after the handler for each notice that is handled, including replayed ones.
        /// </summary>
        protected virtual void OnHandled(T args)
        {
        }
    }
}
