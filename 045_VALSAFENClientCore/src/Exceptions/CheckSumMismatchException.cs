using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when the checksum the storage reports for an upload differs from the one computed
    /// locally, so the upload cannot be trusted.
    /// </summary>
    [Serializable]
    public class CheckSumMismatchException : VALSAFENException
    {
        public CheckSumMismatchException(string message) : base(message)
        {
        }
    }
}
