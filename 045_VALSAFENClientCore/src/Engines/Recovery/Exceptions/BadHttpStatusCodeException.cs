using System;
using System.Net;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// An HTTP download answered with a status other than success.
    /// </summary>
    [Serializable]
    public class BadHttpStatusCodeException : VALSAFENException
    {
        public BadHttpStatusCodeException(HttpStatusCode statusCode)
            : base(string.Format("{0} ({1})", statusCode, (int)statusCode))
        {
            StatusCode = statusCode;
        }

        protected BadHttpStatusCodeException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public HttpStatusCode StatusCode { get; private set; }
    }
}
