namespace CalnoNo
{
	/// <summary>
	/// The kind of request a VALSAFENPathFileName was built for, checked against the client's
	/// response; no code sets a value yet.
	/// </summary>
	public enum RequestCode
	{
	}
}
