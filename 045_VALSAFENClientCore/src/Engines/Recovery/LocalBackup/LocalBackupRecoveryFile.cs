using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Recovery.LocalBackup
{
    /// <summary>
    /// A backed-up file that is restored from the local backup folder, not from the backup
    /// server; RecoveryBatchProcessorQueueLocalBackup takes these and the cloud queue the rest.
    /// </summary>
    public class LocalBackupRecoveryFile : RecoveryFile
    {
        public LocalBackupRecoveryFile(string name, DataUnitVersion currentVersion, bool? isChecked = false, int versionsCount = 1, string originalName = null)
            : base(name, currentVersion, isChecked, versionsCount, originalName)
        {
        }
    }
}
