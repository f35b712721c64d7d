/*
 * Snapshot of one client connection on the hub, returned by GetClientsList and passed to the
 * client connected, disconnected and reconnected handlers.
 */
using System;

namespace VALSAFEN.Contracts.RemoteControl
{
	public class HubUserInfo
	{
		public string InstallationId {get ;set;}
		public int EntityId {get;set;}
		public string BackupUserName {get;set;}
		public string CompositeUserName {get;set;}
		public DateTime AuthorizedDate {get;set;}
		public int ConnectionsCount {get;set;}
		public DateTime Connected { get;set;}
		public DateTime Reconnected { get; set;}
	}
}
