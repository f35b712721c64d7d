/*
 * Base exception for signature checking errors. The derived exceptions in this namespace pass
 * their messages up through these constructors.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SharedEverywhere.Exceptions
{
    [Serializable]
    public class SignatureCheckerException : Exception
    {
        public SignatureCheckerException(string message)
            : base(message)
        {
        }

        public SignatureCheckerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception when it is deserialized.
        /// </summary>
        protected SignatureCheckerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
