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
                // The name is tried first and the stored entry is the fallback. Only the single
                // character right after "disk=" is parsed, so with "disk=12" the result is 1.
                if (this.Name.Contains(VolumeMetaItem.Disk))
                {
                    try
                    {
                        // Substring and Convert throw when the character is missing or not a
                        // digit; the catch then falls back to the stored entry.
                        res = Convert.ToUInt32(this.Name.Substring(VolumeMetaItem.Disk.Length, 1));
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
                // The offset assumes the form "disk=D, part=P": 5 + 5 + 2 = 12, so in "disk=0,
                // part=3" index 12 holds '3'. Only one digit is read, and the offset is counted
                // from the start of the name, not from where "part=" was found.
                if (this.Name.Contains(VolumeMetaItem.Partition))
                {
                    try
                    {
                        // Any parse failure, including a name too short for index 12, drops to the
                        // stored partition entry.
                        res = Convert.ToUInt32(this.Name.Substring(VolumeMetaItem.Disk.Length + VolumeMetaItem.Partition.Length + 2, 1));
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
