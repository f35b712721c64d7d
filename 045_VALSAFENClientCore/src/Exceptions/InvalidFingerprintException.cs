/*
 * Signals a rejected fingerprint, carrying a caller-supplied message.
 */
using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    public class InvalidFingerprintException : Exception
    {
        public InvalidFingerprintException(string message) : base(message)
        {
        }
    }
}
