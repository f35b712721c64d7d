namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    /// <summary>
    /// The progress of a bare-metal backup, carried by BaremetalBackupProgressEvent.
    /// </summary>
    public class BaremetalBackupProgress
    {
        public int Progress { get; set; }

        public bool IsCompleted { get; set; }
    }
}
