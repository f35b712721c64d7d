/*
 * Folder listing result for one command: the entries, or an error message with a result code.
 */
namespace VALSAFEN.Contracts.RemoteControl.ScriptsContracts
{
	public class FolderContentInfo
	{
		public string CommandId { get; set; }
		public FileSystemEntry[] FsEntries { get; set; }
		public string ErrorMessage { get; set; }
		public int ResultCode {get;set;} 
	}
}
