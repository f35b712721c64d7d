namespace Jalderia.Sdk.Directory
{
  using System.Collections.Generic;
  using Jalderia.Common;

  /// <summary>
  /// Software snapshot of a managed computer, filled by the library; the bracketed words name
  /// source field types.
  /// </summary>
  public class ComputerSoftwareInfo
  {
    #region Interface

    /// <summary>
    /// Operating system type (string)
    /// </summary>
    public ComputerOperatingSystem OperatingSystem { get; internal set; }

    /// <summary>
    /// Is it 64 bit operating system (boolean).
    /// </summary>
    public bool Is64BitOperatingSystem { get; internal set; }

    /// <summary>
    /// Is it a workstation operation system (boolean).
    /// </summary>
    public bool IsWorkStation { get; internal set; }

    /// <summary>
    /// Is it a recovery environment (boolean)*
    /// </summary>
    public bool IsRecoveryEnvironment { get; internal set; }

    /// <summary>
    /// Timezone info
    /// </summary>
    public ComputerTimeZoneInfo TimeZoneInfo { get; internal set; }

    /// <summary>
    /// Domain the computer belongs to (string)
    /// </summary>
    public string Domain { get; internal set; }

    /// <summary>
    /// Workgroup the computer belongs to (string)
    /// </summary>
    public string Workgroup { get; internal set; }

    /// <summary>
    /// Version of OS (vers_t)
    /// </summary>
    public OsVersion OsVersion { get; internal set; }

    /// <summary>
    /// Description of machine (string)
    /// </summary>
    public string MachineDescription { get; internal set; }

    /// <summary>
    /// Path to log folder
    /// </summary>
    public string LogPath { get; internal set; }

    /// <summary>
    /// Applications array (password.Main.App_descr_t)
    /// </summary>
    public IEnumerable<AgentApplication> Applications { get; internal set; }

    #endregion

  }
}
