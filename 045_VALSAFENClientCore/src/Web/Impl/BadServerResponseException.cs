using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Signals an unusable server response; the form with an inner exception keeps the cause.
    /// </summary>
    [Serializable]
    public class ServerBadResponseException : VALSAFENException
    {
        public ServerBadResponseException() {}
        public ServerBadResponseException(string message) : base(message){}
        public ServerBadResponseException(string message, Exception inner) : base(message,inner){}
        protected ServerBadResponseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
