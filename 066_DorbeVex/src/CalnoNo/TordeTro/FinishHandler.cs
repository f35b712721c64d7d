namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for FinishHandler.
	/// </summary>
	
	public delegate void FinishEventHandler(object sender, FinishEventArgs args);
	
}
