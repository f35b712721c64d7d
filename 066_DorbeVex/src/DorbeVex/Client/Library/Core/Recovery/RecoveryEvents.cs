namespace DorbeVex.Client.Library.Core.Recovery
{
	using System;

	/// <summary>
	/// The recovery events
	/// </summary>
	public static class RecoveryEvents
	{
		/// <summary>
		/// Occurs when a recovery operation is reported.
		/// </summary>
		public static event Action<string> Operation;

		/// <summary>
		/// Raises the event.
		/// </summary>
		/// <param name="operation">The operation name.</param>
		public static void OnOperation(string operation)
		{
			// Copying the delegate first means a handler unsubscribing between the null check and
			// the call cannot cause a NullReferenceException.
			Action<string> operation2 = Operation;
			operation2?.Invoke(operation);
		}
	}
}
