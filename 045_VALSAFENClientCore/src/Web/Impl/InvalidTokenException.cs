/*
 * Server-response error for a rejected token. The constructor's single string argument becomes the
 * exception message.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class InvalidTokenException : ServerBadResponseException
    {
        protected InvalidTokenException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public InvalidTokenException(string username) : base(username) { }
    }
}
