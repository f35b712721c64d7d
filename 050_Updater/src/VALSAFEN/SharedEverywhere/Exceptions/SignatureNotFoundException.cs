/*
 * Signals that a file has no digital signature, keeping the underlying error as the inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SharedEverywhere.Exceptions
{
    [Serializable]
    public class SignatureNotFoundException : SignatureCheckerException
    {
        public SignatureNotFoundException(string fileName, Exception innerException) :
            base($"File '{fileName}' has no digital signature", innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor for the serializable pattern.
        /// </summary>
        protected SignatureNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
