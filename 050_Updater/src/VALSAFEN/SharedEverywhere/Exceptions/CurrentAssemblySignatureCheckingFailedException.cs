/*
 * Exception that wraps a failure while checking the running assembly's own signature. Its fixed
 * message points to the inner exception for the cause.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SharedEverywhere.Exceptions
{
    [Serializable]
    public class CurrentAssemblySignatureCheckingFailedException : SignatureCheckerException
    {
        public CurrentAssemblySignatureCheckingFailedException(Exception innerException)
            : base("Checking signature of current assembly is failed. See inner exception for more information.",
                   innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that rebuilds the exception from SerializationInfo.
        /// </summary>
        protected CurrentAssemblySignatureCheckingFailedException(SerializationInfo info,
                                                                  StreamingContext context)
            : base(info, context)
        {
        }
    }
}
