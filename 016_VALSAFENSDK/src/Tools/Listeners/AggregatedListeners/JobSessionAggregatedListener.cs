/*
 * Binds the aggregated listener to plain job session contracts and passes waitForFilter through,
 * so callers choose whether early notices wait for FilterJobId.
 */
using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools.Listeners.AggregatedListeners
{
    public class JobSessionAggregatedListener : JobSessionAggregatedListenerBase<JobSessionContract>
    {
        /// <summary>
        /// Any handler may be null; a null started, progress or events handler leaves that listener
        /// uncreated.
        /// </summary>
        public JobSessionAggregatedListener(INorvolorClient client,
            Action<JobSessionContract> startedHandler,
            Action<JobSessionContract> progressHandler,
            Action<JobEventsContract> eventsHandler,
            Action<JobSessionContract> completedHandler,
            bool waitForFilter = true)
            : base(client, startedHandler, progressHandler, eventsHandler, completedHandler, waitForFilter)
        {}
    }
}
