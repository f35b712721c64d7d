/*
 * Client contract for the entity hub: ping the server sync or async, and learn of disconnects.
 */
using System;
using System.Threading.Tasks;

namespace VALSAFEN.Contracts.RemoteControl
{
	public interface IEntityHubProxy : IDisposable
	{
		TimeSpan PingServerSync(DateTime clientDateTime);
		Task PingServerAsync(DateTime clientDateTime, Action<Task<TimeSpan>> onCompleted);
		void SubscribeOnDisconnect(Action onEvent);
	}
}
