/*
 * Signals that a file's signature subject differs from the current assembly's subject. The message
 * is built from both results and the file name.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SharedEverywhere.Exceptions
{
    [Serializable]
    public class SignatureSubjectIsNotEqualsException : SignatureCheckerException
    {
        /// <summary>
        /// Only the two Subject values are kept, inside the message. A null result makes building
        /// the message throw.
        /// </summary>
        public SignatureSubjectIsNotEqualsException(
            SignatureChecking.ISignatureCheckerResult targetSignature,
            SignatureChecking.ISignatureCheckerResult currentSignature,
            string fileName)
            : base(
                $"Signature checking failed. Current assembly subject is '{currentSignature.Subject}', but '{fileName}' has another subject ('{targetSignature.Subject}')")
        {
        }

        protected SignatureSubjectIsNotEqualsException(SerializationInfo info,
                                                       StreamingContext context)
            : base(info, context)
        {
        }
    }
}
