/*
 * Server-response error for a failed payment. It carries only the message it is given to
 * ServerBadResponseException.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class PaymentFailedException : ServerBadResponseException
    {
        protected PaymentFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public PaymentFailedException(string msg) : base(msg) { }
    }
}
