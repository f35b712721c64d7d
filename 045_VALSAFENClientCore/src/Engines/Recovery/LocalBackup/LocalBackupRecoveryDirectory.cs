using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Recovery.LocalBackup
{
    /// <summary>
    /// A backed-up folder of the local backup (the tree of LocalBackupRecoveryFile); the recovery
    /// control deletes and sizes it apart from the server's RecoveryDirectory.
    /// </summary>
    public class LocalBackupRecoveryDirectory : RecoveryDirectory
    {
        public LocalBackupRecoveryDirectory(string name, RecoveryFilter filter, IDatabase recoverDb = null)
            : base(name, filter, recoverDb)
        {
        }
    }
}
