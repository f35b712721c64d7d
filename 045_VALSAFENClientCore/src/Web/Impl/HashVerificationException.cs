/*
 * Server-response error for a failed hash check. It carries only a message, and handlers for
 * ServerBadResponseException also catch it.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class HashVerificationException : ServerBadResponseException
    {
        protected HashVerificationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public HashVerificationException(string message) : base(message) { }
    }
}
