using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when the key cannot be made because the system allows only FIPS-validated algorithms.
    /// </summary>
    [Serializable]
    public class FIPSNotSupportedException : VALSAFENException
    {
        public FIPSNotSupportedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
