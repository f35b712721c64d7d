/*
 * XML command of type Recovery that says what to restore, where to put it and how to handle files
 * that are already there.
 */
namespace VALSAFEN.Contracts.RemoteControl.XmlCommands
{
	public class RecoveryXmlCommand : SdkXmlCommandBase
	{
	    public RecoveryXmlCommand()
	    {
	        XmlCommandType = "Recovery";
	    }

		/// <summary>
		/// Byte-backed and in enum order, so Skip is 0 and Override is 1.
		/// </summary>
		public enum ConflictResolutionTypes : byte
		{
			Skip,
			Override
		}

		public string FileToRestore { get; set; }
		public string FolderToRestore { get; set; }
		public string DestinationPath { get; set; }
		/// <summary>
		/// Uses SafeBool so the XML value may be true, yes or y.
		/// </summary>
		public SafeBool IncludePath { get; set; }
		public ConflictResolutionTypes ConflictResolutionType { get; set; }
	}
}
