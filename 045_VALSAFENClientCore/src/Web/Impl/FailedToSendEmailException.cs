/*
 * Server-response error for a failed email send. It passes the given message to
 * ServerBadResponseException and supports serialization through its protected constructor.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class FailedToSendEmailException : ServerBadResponseException
    {
        protected FailedToSendEmailException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public FailedToSendEmailException(string[] to, string msg) : base(msg)
        {
        }
    }
}
