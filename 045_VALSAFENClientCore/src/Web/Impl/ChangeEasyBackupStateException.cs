/*
 * Server-response error for a failed easy-backup state change. It only passes its message through,
 * so handlers for ServerBadResponseException also catch it.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class ChangeEasyBackupStateException : ServerBadResponseException
    {
        protected ChangeEasyBackupStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public ChangeEasyBackupStateException(string message) : base(message) { }
    }
}
