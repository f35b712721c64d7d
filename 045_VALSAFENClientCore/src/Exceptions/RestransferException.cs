using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Base of the transfer failures after which the transfer is started again (lost or slow
    /// connection, a storage answering with an error).
    /// </summary>
    [Serializable]
    public class RestransferException : VALSAFENException
    {
        public RestransferException(string message) : base(message)
        {
        }

        public RestransferException(string message, Exception inner) : base(message, inner)
        {
        }

        protected RestransferException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
