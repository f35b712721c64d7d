/*
 * Acknowledges that a script arrived, naming it by CommandId, account and installation.
 */
namespace VALSAFEN.Contracts.RemoteControl
{
	public class ScriptRecievedNotification
	{
		public string CommandId { get; set; }
		public string AccountName { get; set; }
		public string InstallationId { get; set; }
	}
}
