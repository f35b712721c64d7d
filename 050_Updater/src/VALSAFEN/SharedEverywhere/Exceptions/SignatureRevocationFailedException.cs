/*
 * Signals that a file's certificate chain is not valid, and exposes the failed check's details
 * through CheckResult.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SharedEverywhere.Exceptions
{
    [Serializable]
    public class SignatureRevocationFailedException : SignatureCheckerException
    {
        /// <summary>
        /// Set only by the public constructor. An instance rebuilt through the serialization
        /// constructor has it null.
        /// </summary>
        private readonly SignatureChecking.ISignatureCheckerResult _checkResult;

        public SignatureRevocationFailedException(string fileName,
                                                  SignatureChecking.ISignatureCheckerResult checkResult)
            : base($"File '{fileName}': chain not valid (certificate is self-signed)")
        {
            _checkResult = checkResult;
        }

        public SignatureChecking.ISignatureCheckerResult CheckResult => _checkResult;

        protected SignatureRevocationFailedException(SerializationInfo info,
                                                     StreamingContext context)
            : base(info, context)
        {
        }
    }
}
