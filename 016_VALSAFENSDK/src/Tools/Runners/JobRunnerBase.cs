/*
 * Runs one job synchronously from start to finish. It registers for callbacks with the identity
 * from the start arguments, opens a listener with the stored handlers, starts the job through the
 * subclass's StartJob and narrows the listener to the returned job id. It then waits and turns a
 * timeout or a recorded job error into an exception. Cancelling the token sends a cancel request
 * for that job; RunAsync moves the same work onto a thread-pool thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Exceptions;
using VALSAFEN.SDK.Tools.Listeners.AggregatedListeners;

namespace VALSAFEN.SDK.Tools.Runners
{
    public abstract class JobRunnerBase<TSessionContract, TStartJobArgs> : IDisposable
        where TSessionContract : JobSessionContract
        where TStartJobArgs : IIdentityContainer
    {
        private Action<TSessionContract> _onStarted;
        private Action<TSessionContract> _onProgress;
        private Action<JobEventsContract> _onEvents;
        private Action<TSessionContract> _onCompleted;

        /// <summary>
        /// Implemented by each runner to send its start request and return the session whose JobId
        /// is then tracked.
        /// </summary>
        protected abstract JobSessionContract StartJob(TStartJobArgs startJobArgs, CancellationToken cancel);

        protected JobRunnerBase(INorvolorClient client,
            Action<TSessionContract> onStarted = null,
            Action<TSessionContract> onProgress = null,
            Action<JobEventsContract> onEvents = null,
            Action<TSessionContract> onCompleted = null)
        {
            Client = client ?? throw new ArgumentNullException(nameof(client));
            _onStarted = onStarted;
            _onProgress = onProgress;
            _onEvents = onEvents;
            _onCompleted = onCompleted;
        }

        protected INorvolorClient Client { get; }

        public async Task RunAsync(TStartJobArgs startJobArgs, TimeSpan waitingTimeout, CancellationToken cancel)
        {
            await Task.Run(() => Run(startJobArgs, waitingTimeout, cancel));
        }

        public void Run(TStartJobArgs startJobArgs, TimeSpan waitingTimeout, CancellationToken cancel = new CancellationToken())
        {
            using (var operation = this.Operation())
            {
                Client.SubscribeCallback(new SubscribeCallbackRequest
                {
                    Identity = startJobArgs.GetIdentity()
                });
                // Opened before the job starts so the listener is already subscribed when the job
                // reports; FilterJobId is set only once StartJob returns the id.
                using (var aListener = Client.Listen(_onStarted, _onProgress, _onEvents, _onCompleted))
                {
                    var session = StartJob(startJobArgs, cancel);
                    // Registered after StartJob because the cancel request needs the session's
                    // JobId; a token already cancelled runs the callback at once.
                    cancel.Register(() => Client.CancelJob(new CancelJobRequest
                    {
                        Identity = startJobArgs.GetIdentity(),
                        JobId = session.JobId
                    }));
                    aListener.FilterJobId = session.JobId;
                    // Zero means wait forever: TimeSpan.Zero becomes Timeout.InfiniteTimeSpan,
                    // while 30 seconds waits at most 30 seconds.
                    var timeout = waitingTimeout == TimeSpan.Zero
                        ? Timeout.InfiniteTimeSpan
                        : waitingTimeout;
                    // The timeout is checked first, so a job still running throws TimeoutException
                    // even if an error was already recorded.
                    if (!aListener.WaitForCompletion(timeout))
                    {
                        var exception = new TimeoutException($"{GetType().Name}: The operation timeout was exceeded. Job still running.");
                        operation.Error(exception);
                        throw exception;
                    }
                    // A non-empty error comes from a Failed completion notice of this job and
                    // becomes JobRunnerFailedException.
                    if (!string.IsNullOrEmpty(aListener.ErrorMessage))
                    {
                        var exception =  new JobRunnerFailedException($"{GetType().Name}: An error occurred during operation execution. Message: {aListener.ErrorMessage}");
                        operation.Error(exception);
                        throw exception;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing the handlers means a later Run passes null handlers to Client.Listen.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            _onStarted = null;
            _onProgress = null;
            _onEvents = null;
            _onCompleted = null;
        }
    }
}
