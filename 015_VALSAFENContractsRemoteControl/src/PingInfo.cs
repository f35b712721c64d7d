/*
 * Ping message carrying the sender's time and the server's time; PingClientSync sends it, and the
 * account hub's ping event delivers it.
 */
using System;

namespace VALSAFEN.Contracts.RemoteControl
{
	public class PingInfo
	{
		public string CommandId { get; set; }
		public string AccountName { get; set; }
		public string InstallationId { get; set; }
		public DateTime SourceDateTime { get; set; }
		public DateTime ServerDateTime {get; set; }
    }
}
