/*
 * An exception deriving directly from Exception, with message and inner-exception constructors
 * plus a protected deserialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.Common.Exceptions
{
    [Serializable]
    public class CredentialException : Exception
    {
        public CredentialException(string message) : base (message) {}
        public CredentialException(string message, Exception ex) : base(message, ex) {}
        protected CredentialException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
