using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Tools.Listeners;
using VALSAFEN.SDK.Tools.Listeners.AggregatedListeners;

namespace VALSAFEN.SDK.Contracts
{
    /// <summary>
    /// Describes listener of the NorvolorSdk callback
    /// </summary>
    public interface INorvolorSdkListener
    {
        /// <summary>
        /// Listens to the session started event for a specific job type
        /// </summary>
        /// <typeparam name="T">Type of the session contract</typeparam>
        /// <param name="handler">Event handler</param>
        /// <param name="waitForFilter">
        /// Specifies whether listener should wait until filter condition applicable for all events 
        /// is met before completing.
        /// </param>
        JobSessionStartedListener<T> ListenJobStarted<T>(Action<T> handler, bool waitForFilter)
            where T: JobSessionContract;

        /// <summary>
        /// Listens to the session progress event for a specific job type
        /// </summary>
        /// <typeparam name="T">Type of the session contract</typeparam>
        /// <param name="handler">Event handler</param>
        /// <param name="waitForFilter">
        /// Specifies whether listener should wait until filter condition applicable for all events 
        /// is met before completing.
        /// </param>
        JobSessionProgressListener<T> ListenJobProgress<T>(Action<T> handler, bool waitForFilter)
            where T: JobSessionContract;

        /// <summary>
        /// Listens to the session event for a specific job type
        /// </summary>
        /// <typeparam name="T">Type of the session contract</typeparam>
        /// <param name="handler">Event handler</param>
        /// <param name="waitForFilter">
        /// Specifies whether listener should wait until filter condition applicable for all events 
        /// is met before completing.
        /// </param>
        JobSessionEventsListener<T> ListenJobEvents<T>(Action<T> handler, bool waitForFilter)
            where T: JobEventsContract;

        /// <summary>
        /// Listens to the session completed event for a specific job type
        /// </summary>
        /// <typeparam name="T">Type of the session contract</typeparam>
        /// <param name="handler">Event handler</param>
        /// <param name="waitForFilter">
        /// Specifies whether listener should wait until filter condition applicable for all events 
        /// is met before completing.
        /// </param>
        JobSessionCompletedListener<T> ListenJobCompleted<T>(Action<T> handler, bool waitForFilter) 
            where T: JobSessionContract;

        /// <summary>
        /// Listens to session events for a specific online backup job
        /// </summary>
        /// <param name="startedHandler">started event handler</param>
        /// <param name="progressHandler">progress event handler</param>
        /// <param name="eventsHandler">events event handler</param>
        /// <param name="completedHandler">completed event handler</param>
        OnlineBackupAggregatedListener ListenOnlineBackupJob(Action<OnlineBackupJobSessionContract> startedHandler = null,
            Action<OnlineBackupJobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<OnlineBackupJobSessionContract> completedHandler = null);

        /// <summary>
        /// Listens to session events for a specific refresh recovery info job
        /// </summary>
        /// <param name="startedHandler">started event handler</param>
        /// <param name="progressHandler">progress event handler</param>
        /// <param name="eventsHandler">events event handler</param>
        /// <param name="completedHandler">completed event handler</param>
        RefreshRecoveryAggregatedListener ListenRefreshRecoveryInfoJob(Action<RefreshRecoveryInfoJobSessionContract> startedHandler = null,
            Action<RefreshRecoveryInfoJobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<RefreshRecoveryInfoJobSessionContract> completedHandler = null);

        /// <summary>
        /// Listens to session events for a specific recovery job
        /// </summary>
        /// <param name="startedHandler">started event handler</param>
        /// <param name="progressHandler">progress event handler</param>
        /// <param name="eventsHandler">events event handler</param>
        /// <param name="completedHandler">completed event handler</param>
        RecoveryAggregatedListener ListenRecoveryJob(Action<RecoveryJobSessionContract> startedHandler = null,
            Action<RecoveryJobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<RecoveryJobSessionContract> completedHandler = null);

        /// <summary>
        /// Listens to session events for any job type
        /// </summary>
        /// <param name="startedHandler">started event handler</param>
        /// <param name="progressHandler">progress event handler</param>
        /// <param name="eventsHandler">events event handler</param>
        /// <param name="completedHandler">completed event handler</param>
        JobSessionAggregatedListener Listen(Action<JobSessionContract> startedHandler = null,
            Action<JobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<JobSessionContract> completedHandler = null);

        /// <summary>
        /// Listens to session events for a specific job type
        /// </summary>
        /// <param name="startedHandler">started event handler</param>
        /// <param name="progressHandler">progress event handler</param>
        /// <param name="eventsHandler">events event handler</param>
        /// <param name="completedHandler">completed event handler</param>        
        JobSessionAggregatedListenerBase<TSessionContract> Listen<TSessionContract>(
            Action<TSessionContract> startedHandler = null,
            Action<TSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<TSessionContract> completedHandler = null)
            where TSessionContract: JobSessionContract;
    }
}
