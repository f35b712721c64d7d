/*
 * Client-side contract for the account hub. The client pings the server, gets ping, disconnect and
 * execute-script events through Subscribe callbacks, and reports back when a script is received
 * and when it has run. Each call has a Sync form that returns the result and an Async form that
 * passes the finished Task to onCompleted. The two enums list the hub method and event names used
 * across these proxies.
 */
using System;
using System.Threading.Tasks;

namespace VALSAFEN.Contracts.RemoteControl
{
	public enum BackupClientsHubMethods
	{
		PingServer,
		PingClient,
		GetClientsList,
		PropagateConnectionEvents,
		ExecuteScript,
		NotifyScriptRecieved,
		NotifyScriptExecuted
	}

	public enum BackupClientsHubEvents
	{
		PingClient,
		ClientConnected,
		ClientDisconnected,
		ClientReconnected,
		Disconnect,
		ExecuteScript,
		ScriptRecieved,
		ScriptExecuted
	}

	public interface IAccountHubProxy : IDisposable
	{
		TimeSpan PingServerSync(DateTime clientDateTime);
		void SubscribeOnPingClient(Action<PingInfo> onEvent);
		/// <summary>
		/// onCompleted gets the finished task, so it should check for a fault before reading
		/// Result, which throws on a faulted task.
		/// </summary>
		Task PingServerAsync(DateTime clientDateTime, Action<Task<TimeSpan>> onCompleted);

		void SubscribeOnDisconnect(Action onEvent);

		/// <summary>
		/// The handler gets the script to run; its CommandId is what the two notify calls below
		/// send back.
		/// </summary>
		void SubscribeOnExecuteScript(Action<ExecuteScriptData> onEvent);
		HubMethodResult NotifyScriptExecutedSync(ScriptExecutedNotification notification);
        Task NotifyScriptExecutedAsync(ScriptExecutedNotification notification, Action<Task<HubMethodResult>> onCompleted);
		
		HubMethodResult NotifyScriptRecievedSync(ScriptRecievedNotification notification);
		Task NotifyScriptRecievedAsync(ScriptRecievedNotification notification, Action<Task<HubMethodResult>> onCompleted);
		
	}
}
