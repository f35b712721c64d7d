namespace CalnoNo.Recovery
{  
	/// <summary>
	/// Summary description for RecoveryItemHandler.
	/// </summary>
  
  public delegate void RecoveryItemHandler(object sender, RecoveryItemEventArgs args) ;
	
}
