/*
 * Two-value switch that tells local backup to pause or resume.
 */
namespace DorbeVex.Client.Library.Core.LocalBackup
{
    public enum LocalBackupState
    {
        Pause,
        Resume
    }
}
