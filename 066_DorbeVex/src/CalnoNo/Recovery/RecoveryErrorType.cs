namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for RecoveryErrorType.
	/// </summary>
	public enum RecoveryErrorType
	{
		/// <summary>
		/// Each value names the restore stage where the error arose.
		/// </summary>
		General,Unknown,WS,Download,Decrypt,Uncompress,Merging,ClearFolder,ReplaceFile
	}
}
