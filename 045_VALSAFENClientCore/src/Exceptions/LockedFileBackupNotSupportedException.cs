using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when a locked file cannot be backed up through a snapshot, such as a locked file on
    /// a network (UNC) path.
    /// </summary>
    [Serializable]
    public class LockedFileBackupNotSupportedException : VALSAFENException
    {
        public LockedFileBackupNotSupportedException(string message) : base(message)
        {
        }

        protected LockedFileBackupNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public static LockedFileBackupNotSupportedException ForNotLocal()
        {
            return new LockedFileBackupNotSupportedException(Resources.LockedFileBackupNotSupportedException_ForNotLocal_Locked_files_backup_for_not_local_files_is_not_supported_);
        }
    }
}
