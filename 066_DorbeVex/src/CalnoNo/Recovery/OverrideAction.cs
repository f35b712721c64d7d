namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for OverrideAction.
	/// </summary>
	public enum OverrideAction
	{
		/// <summary>
		/// Answer from OverrideCallback when a restored file already exists.
		/// </summary>
		Override,Skip,Cancel
	}
}
