/*
 * Binds the aggregated listener to online backup session contracts; no waitForFilter value is
 * passed, so the base default of true applies and early notices wait for FilterJobId.
 */
using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;

namespace VALSAFEN.SDK.Tools.Listeners.AggregatedListeners
{
    public class OnlineBackupAggregatedListener : JobSessionAggregatedListenerBase<OnlineBackupJobSessionContract>
    {
        public OnlineBackupAggregatedListener(INorvolorClient client,
            Action<OnlineBackupJobSessionContract> startedHandler,
            Action<OnlineBackupJobSessionContract> progressHandler,
            Action<JobEventsContract> eventsHandler,
            Action<OnlineBackupJobSessionContract> completedHandler)
            : base(client, startedHandler, progressHandler, eventsHandler, completedHandler)
        {}
    }
}
