using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The backup server refused the hash of the encryption key given for a recovery.
    /// </summary>
    [Serializable]
    public class InvalidEncryptionKeyHashException : VALSAFENException
    {
        public InvalidEncryptionKeyHashException(string message) : base(message) { }
        protected InvalidEncryptionKeyHashException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
