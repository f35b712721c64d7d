using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// No renewed server token came back for the login that WaitingForRenewServerAuthTokenEvent
    /// asked for.
    /// </summary>
    [Serializable]
    public class WaitingForRenewServerAuthTokenExpiredException : VALSAFENException
    {
        protected WaitingForRenewServerAuthTokenExpiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public WaitingForRenewServerAuthTokenExpiredException() { }
    }
}
