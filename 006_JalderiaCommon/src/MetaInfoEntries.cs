namespace Jalderia.Common
{
    /// <summary>
    /// Field ids of a volume meta item, under the names the SDK reads them by; the ids are
    /// those of JalderiaMetaItemSearchFieldId.
    /// </summary>
    public enum VolumeMetaInfoEntries : long
    {
        VMEntryDriveLetter = JalderiaMetaItemSearchFieldId.Letter,
        VMEntrySystem = JalderiaMetaItemSearchFieldId.System,
        VMEntryBoot = JalderiaMetaItemSearchFieldId.Boot,
        VMEntryOem = JalderiaMetaItemSearchFieldId.Oem,
        VMEntryTotalClusters = JalderiaMetaItemSearchFieldId.TotalClusters,
        VMEntryFreeClusters = JalderiaMetaItemSearchFieldId.FreeClusters,
        VMEntryClusterSize = JalderiaMetaItemSearchFieldId.ClusterSize,
        VMEntryMountPaths = JalderiaMetaItemSearchFieldId.MountPaths,
        VMEntryVolumeLabel = JalderiaMetaItemSearchFieldId.Label,
        VMEntryDiskNumber = JalderiaMetaItemSearchFieldId.DiskNumber,
        VMEntryPartitionNumber = JalderiaMetaItemSearchFieldId.Number,
        VMEntryVolumeGuid = JalderiaMetaItemSearchFieldId.GuidPath,
        VMEntryPartOffset = JalderiaMetaItemSearchFieldId.PartOffset,
        VMEntryMsr = JalderiaMetaItemSearchFieldId.Msr,
        VMEntryPartSize = JalderiaMetaItemSearchFieldId.PartSize,
        VMEntryDiskRemovable = JalderiaMetaItemSearchFieldId.DiskRemovable,
        VMEntryEfi = JalderiaMetaItemSearchFieldId.Efi,
    }

    /// <summary>
    /// Field ids of a SharePoint component meta item: its name and caption are the item's name
    /// and text.
    /// </summary>
    public enum SPComponentMetaInfoEntries : long
    {
        EntryComponentName = JalderiaMetaItemSearchFieldId.Name,
        EntryComponentCaption = JalderiaMetaItemSearchFieldId.Text,
    }

    /// <summary>
    /// Field ids of a SQL Server database meta item.
    /// </summary>
    public enum SqlServerDbMetaInfoEntries : long
    {
        EntryDbSize = JalderiaMetaItemSearchFieldId.DbSize,
    }
}
