/*
 * Runs a bare-metal backup for a storage unit, and updates the engine in a separate call.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    public interface IBaremetalBackupManager
    {
        void RunBackup(BareMetalStorageUnit storageUnit);
        void UpdateEngine();
    }
}
