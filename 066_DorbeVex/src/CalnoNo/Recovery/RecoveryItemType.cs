namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for RecoveryItemType.
	/// </summary>
	public enum RecoveryItemType
	{
		/// <summary>
		/// Unknown is zero, the default for an item not yet classified.
		/// </summary>
		Unknown, BaseLine, Increment, OneFile		
	}
}
