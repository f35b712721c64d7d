using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools.Listeners.AggregatedListeners
{
	/// <summary>
	/// Aggregated listener for refresh recovery job sessions
	/// </summary>
	public class RefreshRecoveryAggregatedListener : JobSessionAggregatedListenerBase<RefreshRecoveryInfoJobSessionContract>
	{
		/// <summary>
		/// Create an instance of the Aggregated listener
		/// </summary>
		/// <param name="client">Client</param>
		/// <param name="startedHandler">Callback for started methods</param>
		/// <param name="progressHandler">Callback for progress methods</param>
		/// <param name="eventsHandler">Callback for events methods</param>
		/// <param name="completedHandler">Callback for completed methods</param>
		public RefreshRecoveryAggregatedListener(INorvolorClient client, Action<RefreshRecoveryInfoJobSessionContract> startedHandler,
			Action<RefreshRecoveryInfoJobSessionContract> progressHandler, Action<JobEventsContract> eventsHandler,
			Action<RefreshRecoveryInfoJobSessionContract> completedHandler) : base(client, startedHandler, progressHandler,
			eventsHandler, completedHandler)
		{
		}
	}
}
