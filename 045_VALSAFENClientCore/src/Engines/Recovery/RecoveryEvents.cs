/*
 * Relays recovery operation messages to any subscribers of a static event.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public static class RecoveryEvents
	{
		public static event Action<string> Operation;

		public static void OnOperation(string operation) => Operation?.Invoke(operation);
	}
}
