using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when the key of an UltraSafe Max account cannot be derived because the system allows
    /// only FIPS algorithms.
    /// </summary>
    [Serializable]
    public class FIPSNotSupportedException : VALSAFENException
    {
        public FIPSNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
