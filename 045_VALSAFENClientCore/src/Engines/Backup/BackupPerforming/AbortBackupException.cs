/*
 * A distinct exception type with no state of its own, so catch blocks can tell it apart from other
 * exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupPerforming
{
    [Serializable]
    public class AbortBackupException : Exception
    {
        public AbortBackupException()
            : base()
        {
        }

        /// <summary>
        /// Used during deserialization to restore the base Exception state.
        /// </summary>
        protected AbortBackupException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
