namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for RecoveryProgressStep.
	/// </summary>
	public enum RecoveryProgressStep
	{
		/// <summary>
		/// Stage order is mirrored by the matching RecoveryErrorType values.
		/// </summary>
		WorkWS, DownloadItem, DecryptItem, UncompressItem, MergingBaseIncrementItem, ReplaceItem
	}
}
