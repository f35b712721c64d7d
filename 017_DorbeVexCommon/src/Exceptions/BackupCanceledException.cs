/*
 * An exception built only from a message, deriving directly from Exception. The protected
 * constructor supports [Serializable] deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.Common.Exceptions
{
    [Serializable]
    public class BackupCanceledException : Exception
    {
        public BackupCanceledException(string message) : base(message)
        {
        }

        protected BackupCanceledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
