/*
 * Bare-metal backup statistics that add the last backup size and a flag for skipping the cloud
 * upload.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
    public interface IBaremetalBackupStatistics : IBackupStatistics
    {
        long LastBackupSize { get; set; }
        bool SkipUploadToCloud { get; set; }
    }
}
