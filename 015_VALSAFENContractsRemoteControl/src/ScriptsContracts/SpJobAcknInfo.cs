/*
 * Acknowledgement for a command's job named by SpJobName, with a done flag, an exit code and a
 * message.
 */
namespace VALSAFEN.Contracts.RemoteControl.ScriptsContracts
{
    public class SpJobAcknInfo
	{
		public string CommandId { get; set; }
		public string SpJobName { get; set; }
		public string Message { get; set; }
		public bool IsDone { get; set; }
		public int ExitCode { get; set; }
	}
}
