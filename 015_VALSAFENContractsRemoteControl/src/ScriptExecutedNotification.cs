/*
 * Reports a finished script with the CommandId it ran under, its exit code, its output and a
 * message.
 */
namespace VALSAFEN.Contracts.RemoteControl
{
	public class ScriptExecutedNotification
	{
		public string CommandId { get; set; }
		public string AccountName { get; set; }
		public string InstallationId { get; set; }
		public int ExitCode { get; set; }
		public string ScriptOutput { get; set; }
		public string Message {get; set; }
	}
}
