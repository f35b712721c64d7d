namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for ProgressHandler.
	/// </summary>

	public delegate void ProgressEventHandler(object sender, ProgressEventArgs args) ;

	
}
