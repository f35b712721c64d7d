using VALSAFEN.Lib.Plugin.Core;

namespace DorbeVex.Client.Library.Exceptions
{
    /// <summary>
    /// Problem with network, file read, file write or any other io issue causing problems with the transfer.
    /// </summary>
    public class TransferIOException : TransferException
    {
        /// <summary>
        /// Carries only a message; callers tell this failure apart from other transfer errors by
        /// its type alone.
        /// </summary>
        public TransferIOException(string message) : base(message)
        {
        }
    }
}
