using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Recovery.Exceptions
{
    /// <summary>
    /// The server did not delete the requested backed-up files, folders or versions.
    /// </summary>
    [Serializable]
    public class DeleteException : VALSAFENException
    {
        public DeleteException() { }
        public DeleteException(string message) : base(message) { }
        protected DeleteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
