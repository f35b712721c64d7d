namespace Jalderia.Sdk.Directory
{
  using System.Collections.Generic;
  using Jalderia.Common;


  /// <summary>
  /// Hardware snapshot of a managed computer; the bracketed words in the summaries name the source
  /// field types.
  /// </summary>
  public class ComputerHardwareInfo
  {
    #region Interface

    /// <summary>
    /// String with all machine IPs (enum_t)
    /// </summary>
    public string AllIp{ get; internal set; }
    /// <summary>
    /// Number of CPUs (number)
    /// </summary>
    public int CpuCount{ get; internal set; }
    /// <summary>
    /// CPU speed in MHz (number)
    /// </summary>
    public int CpuSpeed{ get; internal set; }
    /// <summary>
    /// CPU type (string)
    /// </summary>
    public string CpuType{ get; internal set; }
    /// <summary>
    /// Serial number of motherboard (string)
    /// </summary>
    public string Mbsn{ get; internal set; }

    /// <summary>
    /// Networks information
    /// </summary>
    public IEnumerable<NetworkInfo> Networks { get; internal set; }
    
    /// <summary>
    /// RAM size in MB (number)
    /// </summary>
    public ulong RamSize{ get; internal set; }

    /// <summary>
    /// File system info arrsy (fsinfo_t)
    /// </summary>
    public IEnumerable<Jalderia.Sdk.FileSystem.VolumeInfo> Volumes { get; internal set; }

    #endregion
  }
}
