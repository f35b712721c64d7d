/*
 * Contract for the SOAP-side hub client. It lists and pings the connected clients of an entity,
 * sends scripts to run, and asks for connection events to be propagated. It also subscribes to
 * client connect, disconnect and reconnect events and to script received and executed notices.
 * Sync methods return results directly, and Async methods pass the completed Task to onCompleted,
 * which should check for faults before reading Result.
 */
using System;
using System.Threading.Tasks;

namespace VALSAFEN.Contracts.RemoteControl
{
	public interface ISoapHubProxy : IDisposable
	{
		HubUserInfo[] GetClientsListSync(int entityId);
		HubMethodResult PingClientSync(PingInfo pingInfo);
		TimeSpan PingServerSync(DateTime clientTime);
		Task GetClientsListAsync(int entityId, Action<Task<HubUserInfo[]>> onCompleted);
		Task PingClientAsync(PingInfo pingInfo, Action<Task<HubMethodResult>> onCompleted);
		Task PingServerAsync(DateTime clientDateTime, Action<Task<TimeSpan>> onCompleted);

		void PropagateConnectionEventsSync();
		Task PropagateConnectionEventsAsync(Action<Task> onCompleted);
		
		/// <summary>
		/// Each handler gets the HubUserInfo of the client whose connection changed.
		/// </summary>
		void SubscribeOnClientConnected(Action<HubUserInfo> onEvent);
		void SubscribeOnClientDisconnected(Action<HubUserInfo> onEvent);
		void SubscribeOnClientReconnected(Action<HubUserInfo> onEvent);

        void SubscribeOnDisconnect(Action onEvent);

		HubMethodResult ExecuteScriptSync(ExecuteScriptData scriptData);
		Task ExecuteScriptAsync(ExecuteScriptData scriptData, Action<Task<HubMethodResult>> onCompleted);

        void SubscribeOnScriptRecieved(Action<ScriptRecievedNotification> onEvent);
		void SubscribeOnScriptExecuted(Action<ScriptExecutedNotification> onEvent);
		
	}
}
