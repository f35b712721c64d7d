namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Carries the item details of the base class plus why the restore of that item failed.
    /// </summary>
    public class RecoveryErrorEventArgs : RecoveryItemEventArgs
    {
        #region Fields

		/// <summary>
		/// The type of error that occured 
		/// </summary>
        private readonly RecoveryErrorType errorType;

		/// <summary>An error message with more information.</summary>
		private readonly string message;

        #endregion

        #region Properties

		/// <summary>
		/// Gets an enum typed <see cref="RecoveryErrorType"/> for the 
		/// event that occured. 
		/// </summary>
		public RecoveryErrorType ErrorType { get { return errorType; } }

		/// <summary>
		/// Gets a message that can be displayed directly to describe this event.
		/// </summary>
		public string Message { get { return message; } }
        
        #endregion

        #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public RecoveryErrorEventArgs(string key, string fileName, 
			int version, long size, string designationFolder, int itemProcessed, 
			int itemTotal, RecoveryErrorType errorType, string message) : 
			base(key, fileName, size, designationFolder, 
						itemProcessed, itemTotal)
		{
			// Both values are fixed at construction; the message is meant to be shown to the user
			// as is.
			this.errorType = errorType;
			this.message = message;
		}

        #endregion
    }
}
