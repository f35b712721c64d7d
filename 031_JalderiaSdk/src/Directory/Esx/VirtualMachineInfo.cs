namespace Jalderia.Sdk.Directory.Esx
{
  using Jalderia.Common;
  using Jalderia.ObjectModel.Esx;
  using Jalderia.Sdk.FileSystem;

  /// <summary>
  /// Summary of a vSphere virtual machine, filled by the library, so callers can only read it.
  /// </summary>
  public class VirtualMachineInfo
  {
    #region Interface
    /// <summary>
    /// Displayed text of VM.
    /// </summary>
    public string Text {
      get;
      internal set;
    }

    /// <summary>
    /// Host name.
    /// </summary>
    public string HostName {
      get;
      internal set;
    }

    /// <summary>
    /// Array of disks.
    /// </summary>
    public DiskInfo[] Disks {
      get;
      internal set;
    }

    /// <summary>
    /// Moref ID of a VM.
    /// </summary>
    public string MorefId {
      get;
      internal set;
    }

    public VirtualMachineConnectionState ConnectionState {
      get;
      internal set;
    }

    /// <summary>
    /// VM power state.
    /// </summary>
    public VirtualMachinePowerState PowerState {
      get;
      internal set;
    }

    /// <summary>
    /// VM storage capacity (bytes).
    /// </summary>
    public long? StorageCapacity {
      // Null means the capacity was not reported; zero is a reported value.
      get;
      internal set;
    }

    /// <summary>
    /// Null means unknown, which is different from false.
    /// </summary>
    public bool? IsTemplate {
      get;
      internal set;
    }
 
    public string GuestFullName {
      get;
      internal set;
    }
    #endregion
  }
}
