namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for OverrideCallback.
	/// </summary>
	public delegate OverrideAction OverrideCallback(string fileName);
}
