using System;
using System.Text;

namespace Jalderia.Sdk.FileSystem
{
  /// <summary>
  /// Provides properties of an active volume.
  /// </summary>
  public class VolumeInfo
  {
    private string name;
    private string volumeName;

    /// <summary>
    /// The name of the file system on the specified volume.
    /// </summary>
    public string FileSystem { get; internal set; }

    /// <summary>
    /// The amount of available free space on the specified volume.
    /// </summary>
    public ulong FreeSpace { get; internal set; }

    /// <summary>
    /// The label of the specified volume.
    /// </summary>
    public string Label { get; internal set; }

    /// <summary>
    /// The total amount of available space on the specified volume.
    /// </summary>
    public ulong Size { get; internal set; }

    /// <summary>
    /// Disk and partition numbers may be unset; the display names show a missing value as 0.
    /// </summary>
    internal uint? DiskNumber { get; set; }

    internal uint? PartitionNumber { get; set; }

    internal string Uuid { get; set; }

    /// <summary>
    /// A volume counts as logical exactly when it has a non-empty Uuid.
    /// </summary>
    internal bool Logical { get { return !String.IsNullOrEmpty(this.Uuid); } }

    /// <summary>
    /// Specifies location of the volume.
    /// </summary>
    public string Name
    {
      get
      {
        // Built once and cached; a later change to the disk, partition or Uuid does not update it
        // unless the name is first set to null.
        if (name == null)
        {
          StringBuilder stringBuilder = new StringBuilder();
          // With nothing set this gives "Volume: Disk 0, PartitionNumber 0", the same text as disk
          // 0 partition 0.
          stringBuilder.AppendFormat("Volume: Disk {0}, PartitionNumber {1}", this.DiskNumber ?? 0, this.PartitionNumber ?? 0);
          if (this.Logical)
          {
            stringBuilder.AppendFormat(", uuid {0}", this.Uuid);
          }

          name = stringBuilder.ToString();
        }

        return name;
      }

      internal set
      {
        this.name = value;
      }
    }

    internal string VolumeName
    {
      get
      {
        if (volumeName == null)
        {
          StringBuilder stringBuilder = new StringBuilder();
          // Same layout as Name, but the second number comes from VolumeNumber while the label
          // still says PartitionNumber.
          stringBuilder.AppendFormat("Volume: Disk {0}, PartitionNumber {1}", this.DiskNumber ?? 0, this.VolumeNumber ?? 0);
          if (this.Logical)
          {
            stringBuilder.AppendFormat(", uuid {0}", this.Uuid);
          }

          volumeName = stringBuilder.ToString();
        }

        return volumeName;
      }

      set
      {
        this.volumeName = value;
      }
    }

    internal uint? VolumeNumber { get; set; }
  }
}
