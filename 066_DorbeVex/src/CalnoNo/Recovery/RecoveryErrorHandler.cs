namespace CalnoNo.Recovery
{
	/// <summary>
	/// Summary description for RecoveryErrorHandler.
	/// </summary>
	
	public delegate void RecoveryErrorHandler(object sender, RecoveryErrorEventArgs args) ;
	
}
