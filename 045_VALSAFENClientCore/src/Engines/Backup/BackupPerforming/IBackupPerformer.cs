/*
 * A single entry point that runs a backup, taking no arguments and returning nothing.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.BackupPerforming
{
    public interface IBackupPerformer
    {
        void RunBackup();
    }
}
