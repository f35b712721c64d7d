namespace Updater.Shared {
  /// <summary>
  /// A gate that can keep a machine off a version, or that a check was applying when it failed.
  /// </summary>
  public enum UpdateGate {
    BuildType,
    ClientVersionRange,
    HostOS,
    DotNet,
    Entity,
    AccountNameMask,
    AccountNameHashcode,
    AvailableFrom,
    AutoUpgradeDisabled,
    Authentication,
    NoInternet,
    BackupQueuePause,
  }
}
