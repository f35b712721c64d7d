namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    /// <summary>
    /// The storage a bare-metal backup is written to (IBaremetalBackupManager.RunBackup).
    /// </summary>
    public class BareMetalStorageUnit
    {
    }
}
