using System;
using System.Collections.Generic;


namespace Jalderia.Base.Vss
{
  /// <summary>
  /// One snapshot volume: its shadow device object, volume names and modified file lists.
  /// </summary>
  public class VssSnapshotVolume
  {
    public Boolean ImplicitlyAdded;
    public String SnapshotDeviceObject;
    public String VolumeName;

    /// <summary>
    /// Gets or sets the "Cluster Software Shadow System CDP" bitmap
    /// file name.
    /// </summary>
    /// <value>The name of the file.</value>
    public String CdpBitmapFileName;
    public String UniqueVolumeName;

    public IEnumerable<String> ModifiedFiles;
    public IEnumerable<String> ModifiedFilesBitmaps;
  }
}
