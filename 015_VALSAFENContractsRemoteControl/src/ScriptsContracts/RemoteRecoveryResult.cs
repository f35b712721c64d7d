/*
 * Recovery outcome for a command; ExitCode is text here, not an int.
 */
namespace VALSAFEN.Contracts.RemoteControl.ScriptsContracts
{
	public class RemoteRecoveryResult
	{
		public string ExitCode { get; set; }
		public string CommandId { get; set; }
	}
}
