using System;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    /// <summary>
    /// Signals an unusable server response; the second form keeps the cause.
    /// </summary>
    public class BadServerResponseException : VALSAFENException
    {
        public BadServerResponseException(string message) : base(message){}
        public BadServerResponseException(string message, Exception inner) : base(message,inner){}
    }
}
