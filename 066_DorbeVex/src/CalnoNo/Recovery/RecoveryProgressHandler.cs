namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for RecoveryProgressHandler.
	/// </summary>
	
	public delegate void RecoveryProgressHandler(object sender, RecoveryProgressEventArgs args) ;
	

}
