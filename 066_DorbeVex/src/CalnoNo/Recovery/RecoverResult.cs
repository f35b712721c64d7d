namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for RecoverResult.
	/// </summary>
	public enum RecoverResult
	{
		/// <summary>
		/// Successfully is zero, so an unset result reads as success.
		/// </summary>
		Successfully, 
		Aborted, 
		FatalError
	}
}
