namespace DorbeVex.Api.Online
{
  using System.Runtime.InteropServices;
  /// <summary>
  /// Backup status enumeration
  /// </summary>
  [ComVisible(true)]
  public enum OnlineBackupStatus
  {
    /// <summary>
    /// Backup is preparing (scanning and calculating changes)
    /// </summary>
    PreparingBackup,
    
    /// <summary>
    /// Backup is running
    /// </summary>
    RunningBackup,
    
    /// <summary>
    /// Backup has finished
    /// </summary>
    BackupFinished,
    
    /// <summary>
    /// Backup has not been started after VALSAFEN client has been opened
    /// </summary>
    BackupIsNotRunning,
  }

  /// <summary>
  /// File Type Filter State
  /// </summary>
  [ComVisible(true)]
  public enum FileTypeFilterState
  {
    /// <summary>
    /// No filter
    /// </summary>
    NoFilter = 0,
    
    /// <summary>
    /// Specified extensions will be backed up
    /// </summary>
    InclusionFilter = 1,

    /// <summary>
    /// Specified extensions will be excluded from backup
    /// </summary>
    ExclusionFilter = 2,
  }

  /// <summary>
  /// Session status enumeration
  /// </summary>
  public enum SessionStatus
  {
    /// <summary>
    /// Session is paused
    /// </summary>
    PAUSED = 0,

    /// <summary>
    /// Session is running
    /// </summary>
    RUNNING,

    /// <summary>
    /// Session is being cancelled
    /// </summary>
    CANCELLING,

    /// <summary>
    /// Session was cancelled
    /// </summary>
    CANCELLED,

    /// <summary>
    /// Session failed with error
    /// </summary>
    ERROR,

    /// <summary>
    /// Session has finished
    /// </summary>
    FINISHED,

    /// <summary>
    /// Session has exited
    /// </summary>
    EXIT,
  }
}
