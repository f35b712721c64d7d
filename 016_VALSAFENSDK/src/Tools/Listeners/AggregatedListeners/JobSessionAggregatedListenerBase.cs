/*
 * Bundles up to four listeners from the client (started, progress, events, completed) behind one
 * object, so one job id filter, error message, wait and disposal cover them all. The completed
 * listener always exists and holds the completion signal and the recorded error. The other three
 * exist only when their handler is given. Callers create it, set FilterJobId once the job id is
 * known, then wait and dispose.
 */
using System;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Tools.Listeners;

namespace VALSAFEN.SDK.Tools.Listeners.AggregatedListeners
{
    public class JobSessionAggregatedListenerBase<TSessionContract> : IDisposable
        where TSessionContract : JobSessionContract
    {
        /// <summary>
        /// Null when no started handler was passed; the same holds for the progress and events
        /// fields.
        /// </summary>
        private readonly JobSessionStartedListener<TSessionContract> _startedListener;
        private readonly JobSessionProgressListener<TSessionContract> _progressListener;
        private readonly JobSessionEventsListener<JobEventsContract> _eventsListener;
        private readonly JobSessionCompletedListener<TSessionContract> _completedListener;

        public JobSessionAggregatedListenerBase(INorvolorClient client,
            Action<TSessionContract> startedHandler = null,
            Action<TSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<TSessionContract> completedHandler = null,
            bool waitForFilter = true)
        {
            _startedListener = startedHandler != null ? client.ListenJobStarted(startedHandler, waitForFilter) : null;
            _progressListener = progressHandler != null ? client.ListenJobProgress(progressHandler, waitForFilter) : null;
            _eventsListener = eventsHandler != null ? client.ListenJobEvents(eventsHandler, waitForFilter) : null;
            // Created even without a completed handler, with a no-op in its place, because
            // WaitForCompletion and ErrorMessage depend on it.
            _completedListener = client.ListenJobCompleted(completedHandler != null ? (Action<TSessionContract>) (completed =>
            {
                completedHandler.Invoke(completed);
            })
            : completed => {}, waitForFilter);
        }

        /// <summary>
        /// Only the completed listener's error is reported, taken from a Failed notice with a
        /// non-empty message that it handled.
        /// </summary>
        public string ErrorMessage => _completedListener?.ErrorMessage;

        public string FilterJobId
        {
            set
            {
                // Forwarded to each existing listener in this order; a listener holding queued
                // notices may replay them and run its handler on the calling thread during this
                // assignment.
                if (_startedListener != null) _startedListener.FilterJobId = value;
                if (_progressListener != null) _progressListener.FilterJobId = value;
                if (_eventsListener != null) _eventsListener.FilterJobId = value;
                if (_completedListener != null) _completedListener.FilterJobId = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Dispose all listeners
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            _startedListener?.Dispose();
            _progressListener?.Dispose();
            _eventsListener?.Dispose();
            _completedListener?.Dispose();
        }

        /// <summary>
        ///     Wait for job completing
        /// </summary>
        public void WaitForCompletion()
        {
            // The result is discarded because an infinite wait only returns on completion.
            WaitForCompletion(Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        ///     Wait for job completing
        /// </summary>
        /// <param name="timeout">Maximum waiting timeout</param>
        public bool WaitForCompletion(TimeSpan timeout)
        {
            // Returns false when the timeout passes first; the signal is an auto-reset event, so a
            // successful wait consumes it and a second wait blocks until another completion
            // notice.
            return _completedListener.Wait(timeout);
        }
    }
}
