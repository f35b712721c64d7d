using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The encryption key could not be checked against the remote server.
    /// </summary>
    [Serializable]
    public class CannotRetrieveEncryptionKeyException : VALSAFENException
    {
        public CannotRetrieveEncryptionKeyException(string message, Exception inner) : base(message, inner) { }
        protected CannotRetrieveEncryptionKeyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
