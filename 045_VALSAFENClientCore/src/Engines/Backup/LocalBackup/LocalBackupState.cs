namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup
{
    /// <summary>
    /// Shows current local backup state: works in progress or closed for GUI operation like file delete.
    /// </summary>
    public enum LocalBackupState
    {
        /// <summary>
        /// Pause is the zero value, so a default LocalBackupState means paused.
        /// </summary>
        Pause = 0,

        Resume = 1
    }
}
