namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for DownloadResult.
	/// </summary>
	public enum DownloadResult
	{
		/// <summary>
		/// Successfully is zero, so an unset result reads as success.
		/// </summary>
		Successfully, 
		Aborted, 
		ServerError, 
		UsageError,
	}
}
