/*
 * Exception deriving from ApplicationException with the four standard constructors: none, message,
 * message with inner exception, and the protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    [Serializable()]
    public class VALSAFENException : System.ApplicationException
    {
        public VALSAFENException() : base() { }
        public VALSAFENException(string message) : base(message) { }
        public VALSAFENException(string message, System.Exception inner) : base(message, inner) { }
        protected VALSAFENException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
