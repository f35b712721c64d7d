/*
 * Declares the contract for an object that runs a backup when called.
 */
namespace DorbeVex.ObraLio.BackupPerforming
{
    public interface IBackupPerformer
    {
        void RunBackup();
    }
}
