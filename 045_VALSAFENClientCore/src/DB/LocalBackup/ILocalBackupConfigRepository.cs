/*
 * Loads and stores a single LocalBackupConfigData object as a whole, and neither method takes a
 * key.
 */
namespace VALSAFEN.Client.Core.DB.LocalBackup
{
    public interface ILocalBackupConfigRepository
    {
        LocalBackupConfigData LoadConfig();

        void StoreConfig(LocalBackupConfigData config);
    }
}
