namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for AuthenticationResult.
	/// </summary>
	public enum AuthenticationResult
	{
		/// <summary>
		/// OK is zero, so a default value reads as a successful sign-in.
		/// </summary>
		OK, WrongLoginOrPassword, NoInternetConnection, ServerError
	}
}
