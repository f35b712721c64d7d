using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;

namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    /// <summary>
    /// The storage a bare-metal backup is written to (IBaremetalBackupManager.RunBackup).
    /// </summary>
    public class BareMetalStorageUnit
    {
        /// <summary>
        /// The account's bare-metal settings: the volumes and the destination (the engine's data catalog) with its credentials.
        /// </summary>
        public BareMetalSettings Settings { get; set; }
    }
}
