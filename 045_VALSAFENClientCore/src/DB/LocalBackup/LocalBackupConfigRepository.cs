namespace VALSAFEN.Client.Core.DB.LocalBackup
{
    /// <summary>
    /// The config record of a local backup. LocalBackupConfigData holds no values, so there is
    /// nothing to read from or write to the catalog's Config table.
    /// </summary>
    public class LocalBackupConfigRepository : ILocalBackupConfigRepository
    {
        public LocalBackupConfigData LoadConfig()
        {
            return new LocalBackupConfigData();
        }

        public void StoreConfig(LocalBackupConfigData config)
        {
        }
    }
}
