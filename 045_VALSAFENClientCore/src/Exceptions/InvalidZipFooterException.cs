using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when a zip written for upload does not end with a valid footer.
    /// </summary>
    [Serializable]
    public class InvalidZipFooterException : VALSAFENException
    {
        public InvalidZipFooterException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
