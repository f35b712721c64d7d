/*
 * Signals that a file's digital signature could not be checked because the file is missing. The
 * message embeds the file name.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SharedEverywhere.Exceptions
{
    [Serializable]
    public class SignatureCheckerFileNotFoundException : SignatureCheckerException
    {
        /// <summary>
        /// fileName is used only in the message and is not kept in a field.
        /// </summary>
        public SignatureCheckerFileNotFoundException(string fileName) :
            base($"Cannot check digital signature of file '{fileName}' because file was not found.")
        {
        }

        protected SignatureCheckerFileNotFoundException(SerializationInfo info,
                                                        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
