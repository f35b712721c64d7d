/*
 * Data for one script sent to a client for execution, plus an enum of the script kinds.
 */
namespace VALSAFEN.Contracts.RemoteControl
{
	public enum ScriptTypeCodes
	{
		CmdFile,
		PowerShellScript,
		XmlCommand
	}

	public class ExecuteScriptData
	{
		public string CommandId { get; set; }
		public string AccountName {get;set;}
		public string InstallationId {get;set;}
		/// <summary>
		/// Stored as an int, not as ScriptTypeCodes; by enum order CmdFile is 0, PowerShellScript 1
		/// and XmlCommand 2.
		/// </summary>
		public int ScriptTypeCode {get;set;}
		public string ScriptBody {get; set;}
		public string ScriptFriendlyName { get; set; }

    }
}
