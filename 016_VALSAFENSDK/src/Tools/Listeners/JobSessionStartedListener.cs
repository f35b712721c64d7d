using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools.Listeners
{
	/// <summary>
	/// Listener for JobStarted method for client
	/// </summary>
	/// <typeparam name="T"> Session type</typeparam>
	public class JobSessionStartedListener<T> : JobSessionListenerBase<T>
		where T : JobSessionContract
	{
		/// <summary>
		/// Create an instance of the Listener
		/// </summary>
		/// <param name="client">Client method</param>
		/// <param name="handler">Callback method</param>
		/// <param name="waitForFilter">A flag which defines if we need to wait for the filter to initialize</param>
		public JobSessionStartedListener(INorvolorClient client, Action<T> handler, bool waitForFilter = true) :
			base(client, handler, waitForFilter)
		{
			// Called from the constructor; the override is sealed, so no subclass code runs before
			// its own constructor.
			Subscribe();
		}

		/// <summary>
		/// Subscribe to started event
		/// </summary>
		protected sealed override void Subscribe()
		{
			Client.JobStarted += Listen;
		}

		/// <summary>
		/// Unsubscribe from started event
		/// </summary>
		protected sealed override void Unsubscribe()
		{
			// Must remove the same handler Subscribe added, or the client keeps this listener
			// alive and calling it.
			Client.JobStarted -= Listen;
		}
	}
}
