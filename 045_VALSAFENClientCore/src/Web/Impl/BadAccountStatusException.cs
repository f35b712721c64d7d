/*
 * Server-response error for an account status. It keeps the raw status string in Status and builds
 * its message as "Account is " followed by that status.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class BadAccountStatusException : ServerBadResponseException
    {
        protected BadAccountStatusException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public BadAccountStatusException(string status) : base($"Account is {status}")
        {
            Status = status;
        }

        public string Status { get; private set; }
    }
}
