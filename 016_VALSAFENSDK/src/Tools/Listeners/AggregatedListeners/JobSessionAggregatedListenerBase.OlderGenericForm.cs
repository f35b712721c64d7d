using System;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools.Listeners.AggregatedListeners
{
    /// <summary>
    /// <para>JobSessionAggregatedListenerBase class provides way of listening for any job activity (started, progress, etc.), for any session started by the current client.</para>
    /// <para>Additionally it provides a synchronization method that allows to wait for receiving JobSessionCompleted event.</para>
    /// </summary>
    /// <typeparam name="TStarted">Type of session started event class.</typeparam>
    /// <typeparam name="TProgress">Type of session progress event class.</typeparam>
    /// <typeparam name="TEvents">Type of session events event class.</typeparam>
    /// <typeparam name="TCompleted">Type of session completed event class.</typeparam>
    public class JobSessionAggregatedListenerBase<TStarted, TProgress, TEvents, TCompleted> : IDisposable 
        where TStarted : JobSessionContract
        where TProgress : JobSessionContract
        where TEvents : JobEventsContract
        where TCompleted : JobSessionContract
    {
        readonly JobSessionCompletedListener<TCompleted> _completedListener;
        readonly JobSessionEventsListener<TEvents> _eventsListener;
        readonly JobSessionProgressListener<TProgress> _progressListener;
        readonly JobSessionStartedListener<TStarted> _startedListener;

        /// <summary>
        /// <para>Initializes object with provided chosen handlers.</para>
        /// </summary>
        /// <param name="client">INorvolorClient object which allows for specific client handling.</param>
        /// <param name="startedHandler">Function using JobSessionContract.JobStatus</param>
        /// <param name="progressHandler">Function using JobSessionContract.JobStatus</param>
        /// <param name="eventsHandler">Function using JobEventsContract.JobEvents</param>
        /// <param name="completedHandler">Function using JobSessionContract.JobStatus</param>
        public JobSessionAggregatedListenerBase(INorvolorClient client, Action<TStarted> startedHandler = null, Action<TProgress> progressHandler = null, Action<TEvents> eventsHandler = null, Action<TCompleted> completedHandler = null)
        {
            // Started, progress and events listeners exist only when a handler is supplied, so
            // each can be null.
            _startedListener = startedHandler == null ? null : client.ListenJobStarted(startedHandler, true);
            _progressListener = progressHandler == null ? null : client.ListenJobProgress(progressHandler, true);
            _eventsListener = eventsHandler == null ? null : client.ListenJobEvents(eventsHandler, true);
            // The completed listener is always created, with a no-op handler if none is given.
            // ErrorMessage and WaitForCompletion rely on it.
            _completedListener = client.ListenJobCompleted(completedHandler ?? (completed => { }), true);
        }

        /// <summary>
        /// <para>This property provides an error message from the last completed session.</para>
        /// </summary>
        public string ErrorMessage
        {
            get { return _completedListener.ErrorMessage; }
        }

        /// <summary>
        /// <para>Job ID of the session session to watch for.</para>
        /// </summary>
        public string FilterJobId
        {
            // There is no getter. Listeners see no job filter until this is assigned, and then
            // every existing listener gets the same id.
            set
            {
                if (_startedListener != null)
                {
                    _startedListener.FilterJobId = value;
                }
                if (_progressListener != null)
                {
                    _progressListener.FilterJobId = value;
                }
                if (_eventsListener != null)
                {
                    _eventsListener.FilterJobId = value;
                }
                if (_completedListener != null)
                {
                    _completedListener.FilterJobId = value;
                }
            }
        }

        /// <summary>
        /// <para>A function for disposing the job's allocated resources.</para>
        /// </summary>
        public void Dispose()
        {
            // The optional listeners may be null, so each one is checked before disposal.
            if (_startedListener != null)
            {
                _startedListener.Dispose();
            }
            if (_progressListener != null)
            {
                _progressListener.Dispose();
            }
            if (_eventsListener != null)
            {
                _eventsListener.Dispose();
            }
            if (_completedListener != null)
            {
                _completedListener.Dispose();
            }
        }

        /// <summary>
        /// <para>Waiting for receiving JobSessionCompleted event. This method is blocking.</para>
        /// </summary>
        public void WaitForCompletion()
        {
            // This call has no timeout and blocks until a completed notification passes the
            // filter.
            _completedListener.Wait();
        }

        /// <summary>
        /// <para>Waiting for receiving JobSessionCompleted event. This method is blocking.</para>
        /// </summary>
        /// <param name="timeout">Waiting timeout.</param>
        /// <returns>False when the timeout elapsed before the event was received.</returns>
        public bool WaitForCompletion(TimeSpan timeout)
        {
            // A false result leaves ErrorMessage unrelated to the awaited job.
            return _completedListener.Wait(timeout);
        }
    }
}
