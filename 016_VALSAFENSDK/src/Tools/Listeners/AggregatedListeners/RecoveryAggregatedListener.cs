using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;

namespace VALSAFEN.SDK.Tools.Listeners.AggregatedListeners
{
	/// <summary>
	/// Aggregated listener for recovery method of job session
	/// </summary>
	public class RecoveryAggregatedListener : JobSessionAggregatedListenerBase<RecoveryJobSessionContract>
	{
		/// <summary>
		/// Create an instance of the Aggregated listener
		/// </summary>
		/// <param name="client">Client</param>
		/// <param name="startedHandler">Callback for started methods</param>
		/// <param name="progressHandler">Callback for progress methods</param>
		/// <param name="eventsHandler">Callback for events methods</param>
		/// <param name="completedHandler">Callback for completed methods</param>
		public RecoveryAggregatedListener(INorvolorClient client, Action<RecoveryJobSessionContract> startedHandler,
			Action<RecoveryJobSessionContract> progressHandler, Action<JobEventsContract> eventsHandler,
			Action<RecoveryJobSessionContract> completedHandler) : base(client, startedHandler, progressHandler,
			eventsHandler, completedHandler)
		{
		}
	}
}
