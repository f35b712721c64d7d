/*
 * Serializable VALSAFENException subtype that carries a message and, optionally, an inner
 * exception. The protected constructor lets the serialization infrastructure rebuild an instance.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.Exceptions
{
    [Serializable]
    public class ConnectionException : VALSAFENException
    {

        public ConnectionException(string message)
            : base(message)
        {
        }

        public ConnectionException(string message, Exception inner) 
            : base(message, inner)
        {
        }

        protected ConnectionException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
