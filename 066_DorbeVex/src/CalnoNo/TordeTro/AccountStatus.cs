namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for AccountStatus.
	/// </summary>
	public enum AccountStatus
	{
		/// <summary>
		/// Unknown is zero, so an unset status never reads as Ok.
		/// </summary>
		Unknown, Ok, Expired, Disabled, PatchMust, Patch
	}
}
