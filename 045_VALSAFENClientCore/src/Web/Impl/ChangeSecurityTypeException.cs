/*
 * Server-response error for a failed security-type change. It adds no fields, and handlers for
 * ServerBadResponseException also catch it.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class ChangeSecurityTypeException : ServerBadResponseException
    {
        protected ChangeSecurityTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public ChangeSecurityTypeException(string message) : base(message) { }
    }
}
