namespace Jalderia.Base
{
  public enum VolumeMetaItemFields
  {
    None = 0,
    Name = 1,
    Text = 2,
    Container = 3,
    HasSubitems = 4,
    /// <summary>
    /// For Windows it's a volume letter drive (if present).
    /// For Linux it's a mount point.
    /// </summary>
    Letter = 5,
    System = 6,
    Boot = 7,
    Oem = 8,
    TotalClusters = 9,
    FreeClusters = 10,
    ClusterSize = 11,
    FileSystemType = 12,
    MountPaths = 13,
    Label = 14,
    Extension = 15,
    /// <summary>
    /// DiskNumber is 16, so the following keys are 17 to 21.
    /// </summary>
    DiskNumber = 1 << 4,
    Number = DiskNumber + 1,
    Size = DiskNumber + 2,
    FreeSize = DiskNumber + 3,
    AlignmentFlags = DiskNumber + 4,
    GuidPath = DiskNumber + 5,
    /// <summary>
    /// Resumes at 22; 25 to 27 and 31 are unassigned.
    /// </summary>
    PartOffset = 22,
    Msr = 23,
    PartSize = 24,
    PartType = 28,
    DiskIndexes = 29,
    DiskRemovable = 30,
    Efi = 32,
  }
}
