/*
 * Two-valued status telling whether a backup is currently running.
 */
namespace DorbeVex.Api
{
  public enum BackupStatus
  {
    BackupIsRunning,

    BackupNotRunning
  }
}
