using System;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Tools.Listeners.AggregatedListeners;

namespace VALSAFEN.SDK.Tools.Runners
{
    /// <summary>
    /// <para>JobRunnerBase is a base class for implementing job runner.</para>
    /// <para>Job runner provides simple way of run a job. In other words job runner is a testing tool.</para>
    /// <para>Please note that externally started jobs will be also handled but it is not the purpose of using JobRunnerBase class.</para>
    /// </summary>
    /// <typeparam name="TStarted">Type of session started event class.</typeparam>
    /// <typeparam name="TProgress">Type of session progress event class.</typeparam>
    /// <typeparam name="TEvents">Type of session events event class.</typeparam>
    /// <typeparam name="TCompleted">Type of session completed event class.</typeparam>
    /// <typeparam name="TStartJobArgs">Type of job's arguments class.</typeparam>
    public abstract class JobRunnerBase<TStarted, TProgress, TEvents, TCompleted, TStartJobArgs> : IDisposable
        where TStarted : JobSessionContract
        where TProgress : JobSessionContract
        where TEvents : JobEventsContract
        where TCompleted : JobSessionContract
        where TStartJobArgs : IIdentityContainer
    {
        readonly INorvolorClient _client;
        Action<TStarted> _onStarted;
        Action<TProgress> _onProgress;
        Action<TEvents> _onEvents;
        Action<TCompleted> _onCompleted;

        protected JobRunnerBase(INorvolorClient client, Action<TStarted> onStarted = null, Action<TProgress> onProgress = null, Action<TEvents> onEvents = null, Action<TCompleted> onCompleted = null)
        {
            _client = client;
            _onStarted = onStarted;
            _onProgress = onProgress;
            _onEvents = onEvents;
            _onCompleted = onCompleted;
        }

        /// <summary>
        /// <para>Client that provides connection to norvolor cloud services.</para>
        /// </summary>
        protected INorvolorClient Client
        {
            get { return _client; }
        }

        /// <summary>
        /// <para>Run the job asynchronously.</para>
        /// </summary>
        /// <param name="startJobArgs">Arguments required by the implemented start method.</param>
        /// <param name="waitingTimeout">Maximum time for waiting a job to finish.</param>
        /// <param name="cancel">CancellationToken for cancelling running job.</param>
        /// <exception cref="TimeoutException">Thrown when a timeout has been exceeded during running a job.</exception>
        /// <exception cref="Exception">Thrown when an error occured during running a job.</exception>
        public async Task RunAsync(TStartJobArgs startJobArgs, TimeSpan waitingTimeout, CancellationToken cancel)
        {
            // Run blocks until completion or timeout, so it is moved onto the thread pool. Its
            // exceptions surface through the awaited task.
            await Task.Run(() => Run(startJobArgs, waitingTimeout, cancel));
        }

        /// <summary>
        /// <para>Run the job synchronously.</para>
        /// </summary>
        /// <param name="startJobArgs">Arguments required by the implemented start method.</param>
        /// <param name="waitingTimeout">Maximum time for waiting a job to finish.</param>
        /// <param name="cancel">CancellationToken for cancelling running job.</param>
        /// <exception cref="TimeoutException">Thrown when a timeout has been exceeded during running a job.</exception>
        /// <exception cref="Exception">Thrown when an error occured during running a job.</exception>
        public void Run(TStartJobArgs startJobArgs, TimeSpan waitingTimeout, CancellationToken cancel = default(CancellationToken))
        {
            // The order matters: callback subscription, then listeners, then the job start. This
            // way, notifications sent as soon as the job starts already have a listener.
            _client.SubscribeCallback(new SubscribeCallbackRequest {Identity = startJobArgs.GetIdentity()});
            using (var sessionManager = _client.Listen(_onStarted, _onProgress, _onEvents, _onCompleted))
            {
                var jobSession = StartJob(startJobArgs, cancel);
                // The registration needs the job id, so it follows StartJob. A token that is
                // already cancelled runs the callback at once.
                cancel.Register(() => _client.CancelJob(new CancelJobRequest { Identity = startJobArgs.GetIdentity(), JobId = jobSession.JobId}));
                // The job id is only known once StartJob returns, so the filter is applied
                // afterwards.
                sessionManager.FilterJobId = jobSession.JobId;
                // A zero timeout, which is the default TimeSpan, means waiting without limit.
                if (!sessionManager.WaitForCompletion(waitingTimeout == default(TimeSpan) ? TimeSpan.MaxValue : waitingTimeout))
                {
                    // The job is not cancelled on timeout and may still be running on the service
                    // side.
                    throw new TimeoutException(GetType().Name + ": " + "The operation timeout was exceeded. Job still running.");
                }
                // Completion arrived, but a non-empty error message from the completed session
                // turns it into a failure.
                if (!string.IsNullOrEmpty(sessionManager.ErrorMessage))
                {
                    throw new Exception(GetType().Name + ": " + $"An error occured during operation execution. Message: {sessionManager.ErrorMessage}");
                }
            }
        }

        /// <summary>
        /// <para>Method for running the given job. This method has to be implemented.</para>
        /// <para>Just call given SODK API function.</para>
        /// </summary>
        /// <param name="startJobArgs">Arguments required by the implemented start method.</param>
        protected abstract JobSessionContract StartJob(TStartJobArgs startJobArgs, CancellationToken cancel);

        /// <summary>
        /// <para>Method for cleaning allocated resources by the Job Runner.</para>
        /// </summary>
        public void Dispose()
        {
            // Clearing the handlers only affects later Run calls, because a Run in progress has
            // already passed its handlers to Listen.
            _onStarted = null;
            _onProgress = null;
            _onEvents = null;
            _onCompleted = null;
        }
    }
}
