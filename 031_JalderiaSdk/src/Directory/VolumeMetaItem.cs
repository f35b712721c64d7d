namespace Jalderia.Sdk.Directory
{
    using System;
    using Jalderia.Common;

    /// <summary>
    /// Represents a volume meta item.
    /// </summary>
    public class VolumeMetaItem : MetaItem
    {
        /// <summary>
        /// Name prefixes that may embed the disk and partition digits, used by DiskNumber and
        /// Number.
        /// </summary>
        private const string Disk = "disk=";
        private const string Partition = "part=";

        internal VolumeMetaItem(JalderiaMetaItemInfo jalderiaMetaItemInfo)
            : base(jalderiaMetaItemInfo)
        {
        }

        #region Properties

        /// <summary>
        /// Gets the drive letter ('\0' if drive has no letter)
        /// </summary>
        public char Letter
        {
            get { return this.GetFieldValue<char>((int)VolumeMetaInfoEntries.VMEntryDriveLetter); }
        }

        public bool System
        {
            get { return this.GetFieldValue<bool>((int)VolumeMetaInfoEntries.VMEntrySystem); }
        }

        public bool Boot
        {
            get { return this.GetFieldValue<bool>((int)VolumeMetaInfoEntries.VMEntryBoot); }
        }

        public bool Oem
        {
            get { return this.GetFieldValue<bool>((int)VolumeMetaInfoEntries.VMEntryOem); }
        }

        public ulong TotalClusters
        {
            get { return this.GetFieldValue<ulong>((int)VolumeMetaInfoEntries.VMEntryTotalClusters); }
        }

        public ulong FreeClusters
        {
            get { return this.GetFieldValue<ulong>((int)VolumeMetaInfoEntries.VMEntryFreeClusters); }
        }

        public uint ClusterSize
        {
            get { return this.GetFieldValue<uint>((int)VolumeMetaInfoEntries.VMEntryClusterSize); }
        }

        /// <summary>
        /// Gets the paths that are assigned to volume as mount points
        /// </summary>
        public string[] MountPaths
        {
            get { return this.GetFieldValue<string[]>((int)VolumeMetaInfoEntries.VMEntryMountPaths); }
        }

        public string Label
        {
            get { return this.GetFieldValue<string>((int)VolumeMetaInfoEntries.VMEntryVolumeLabel); }
        }

        public uint DiskNumber
        {
            get
            {
                uint res;
                // The name is tried first and the stored entry is the fallback. All digits right
                // after "disk=" are parsed, wherever it occurs, so with "disk=12" the result is 12.
                if (this.Name.Contains(VolumeMetaItem.Disk))
                {
                    try
                    {
                        // Convert throws when no digit follows the prefix; the catch then falls
                        // back to the stored entry.
                        int start = this.Name.IndexOf(VolumeMetaItem.Disk) + VolumeMetaItem.Disk.Length;
                        int end = start;
                        while (end < this.Name.Length && this.Name[end] >= '0' && this.Name[end] <= '9')
                        {
                            end++;
                        }

                        res = Convert.ToUInt32(this.Name.Substring(start, end - start));
                    }
                    catch
                    {
                        // if volume does or was not mounted, disk number is in entry, otherwise it is in path
                        res = this.GetFieldValue<uint>((int)VolumeMetaInfoEntries.VMEntryDiskNumber);
                    }
                }
                else
                {
                    res = this.GetFieldValue<uint>((int)VolumeMetaInfoEntries.VMEntryDiskNumber);
                }

                return res;
            }
        }

        public uint Number
        {
            get
            {
                uint res;
                // All digits right after "part=" are parsed, wherever it occurs, so with
                // "disk=12, part=3" the result is 3.
                if (this.Name.Contains(VolumeMetaItem.Partition))
                {
                    try
                    {
                        // Convert throws when no digit follows the prefix; the catch then falls
                        // back to the stored partition entry.
                        int start = this.Name.IndexOf(VolumeMetaItem.Partition) + VolumeMetaItem.Partition.Length;
                        int end = start;
                        while (end < this.Name.Length && this.Name[end] >= '0' && this.Name[end] <= '9')
                        {
                            end++;
                        }

                        res = Convert.ToUInt32(this.Name.Substring(start, end - start));
                    }
                    catch
                    {
                        // if volume does or was not mounted, partition number is in entry, otherwise it is in path
                        res = this.GetFieldValue<uint>((int)VolumeMetaInfoEntries.VMEntryPartitionNumber);
                    }
                }
                else
                {
                    res = this.GetFieldValue<uint>((int)VolumeMetaInfoEntries.VMEntryPartitionNumber);
                }

                return res;
            }
        }

        /// <summary>
        /// Gets the total size of the file system, in bytes.
        /// </summary>
        public ulong Size
        {
            // ulong times uint is computed in ulong, unchecked by default, so a huge product wraps
            // instead of throwing. Example: 262144 clusters × 4096 bytes = 1073741824 bytes.
            get { return this.TotalClusters * this.ClusterSize; }
        }

        /// <summary>
        /// Gets the total free space available, in bytes.
        /// </summary>
        public ulong FreeSize
        {
            // Same ulong product as Size: 1000 free clusters × 4096 bytes = 4096000 bytes.
            get { return this.FreeClusters * this.ClusterSize; }
        }

        public string GuidPath
        {
            get { return this.GetFieldValue<string>((int)VolumeMetaInfoEntries.VMEntryVolumeGuid); }
        }

        public ulong PartOffset
        {
            get { return this.GetFieldValue<ulong>((int)VolumeMetaInfoEntries.VMEntryPartOffset); }
        }

        public bool Msr
        {
            get { return this.GetFieldValue<bool>((int)VolumeMetaInfoEntries.VMEntryMsr); }
        }

        public ulong PartSize
        {
            get { return this.GetFieldValue<ulong>((int)VolumeMetaInfoEntries.VMEntryPartSize); }
        }

        public bool DiskRemovable
        {
            get { return this.GetFieldValue<bool>((int)VolumeMetaInfoEntries.VMEntryDiskRemovable); }
        }

        public bool Efi
        {
            get { return this.GetFieldValue<bool>((int)VolumeMetaInfoEntries.VMEntryEfi); }
        }

        #endregion
    }
}
