namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for FinishRecoverHandler.
	/// </summary>
		
	public delegate void FinishRecoverHandler(object sender, FinishRecoverEventArgs args);
}
