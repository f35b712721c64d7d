/*
 * Declares a contract that queues backup-set files one at a time and later uploads the queued
 * files through a backup session to a cloud.
 */
namespace DorbeVex.ObraLio.FileFolder
{
    using DorbeVex.Client.Library;
    using DorbeVex.Client.Library.Core.Backup;
    using DorbeVex.ObraLio.Transfer;

    public interface ILockedFilesUploader
    {
        void EnqueueLockedFile(BackupsetFile backupsetFile);

        void UploadLockedFilesQueue(IBackupSession ses, Cloud cloud);
    }
}
