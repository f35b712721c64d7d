/*
 * Storage descriptors: a member-less class attribute, a serializable parameter bag for name,
 * address, encryption and virtual-disk settings, and space figures with value equality. The
 * disk-pool variant adds readonly active-disk and online totals but inherits equality, so those
 * extra fields play no part in comparison. The compat type is a separate plain record of totals
 * and volume names.
 */
using System;

using Jalderia.Base.VirtualDisk;
using Jalderia.Base.Encryption;
using Jalderia.Common;

namespace Jalderia.ObjectModel.DataStorage
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StorageLocatorAttribute : Attribute
    {
    }

    [Serializable]
    public class StorageParams
    {
        public StorageParams()
        { }

        public string Name { get; set; }
        public string Address { get; set; }
        public EncryptionParams EncryptionParams { get; set; }
        public string EncryptionCredentialHost { get; set; }
        public VirtualDiskParams VirtualDiskParams { get; set; }
    }

    [Serializable]
    public class StorageSpaceInfo
    {
        public long TotalSpace;
        public long FreeSpace;
        public long DataSize;
        public JalderiaVolumesAppDeduplicationMetadata DeduplicationInfo;

        public StorageSpaceInfo(long totalSpace, long freeSpace, long dataSize, JalderiaVolumesAppDeduplicationMetadata dedupInfo)
        {
            this.TotalSpace = totalSpace;
            this.FreeSpace = freeSpace;
            this.DataSize = dataSize;
            this.DeduplicationInfo = dedupInfo;
        }

        public override bool Equals(object obj)
        {
            // Comparing runtime types instead of using is keeps Equals symmetric: a base instance
            // never equals a disk-pool instance, in either direction.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var other = (StorageSpaceInfo)obj;
            return this.TotalSpace == other.TotalSpace &&
                   this.FreeSpace == other.FreeSpace &&
                   this.DataSize == other.DataSize &&
                   Object.Equals(this.DeduplicationInfo, other.DeduplicationInfo);
        }

        /// <summary>
        /// Combines the same four values that Equals compares. For sizes 0, 0, 0 and null metadata
        /// the result is 17*23*23*23 = 206839; null metadata just skips the last step.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.DataSize.GetHashCode();
            hash = hash * 23 + this.FreeSpace.GetHashCode();
            hash = hash * 23 + this.TotalSpace.GetHashCode();
            if (this.DeduplicationInfo != null)
                hash = hash * 23 + this.DeduplicationInfo.GetHashCode();
            return hash;
        }
    }

    [Serializable]
    public class DiskPoolStorageSpaceInfo : StorageSpaceInfo
    {
        /// <summary>
        /// Unlike the base fields these are readonly, so all four are fixed once the constructor
        /// returns.
        /// </summary>
        public readonly long ActiveDiskSpace;
        public readonly long ActiveDiskFreeSpace;
        public readonly long OnlineTotalSpace;
        public readonly long OnlineFreeSpace;

        /// <summary>
        /// totalFreeSpace is stored in the base FreeSpace field.
        /// </summary>
        public DiskPoolStorageSpaceInfo(long totalSpace,
                                        long totalFreeSpace,
                                        long dataSize,
                                        JalderiaVolumesAppDeduplicationMetadata dedupInfo,
                                        long activeDiskSpace,
                                        long activeDiskFreeSpace,
                                        long onlineTotalSpace,
                                        long onlineFreeSpace)
            : base(totalSpace, totalFreeSpace, dataSize, dedupInfo)
        {
            this.ActiveDiskSpace = activeDiskSpace;
            this.ActiveDiskFreeSpace = activeDiskFreeSpace;
            this.OnlineTotalSpace = onlineTotalSpace;
            this.OnlineFreeSpace = onlineFreeSpace;
        }
    }

    [Serializable]
    public class StorageSpaceInfo2008Compat
    {
        public long TotalSpace;
        public long FreeSpace;
        public string[] VolumesNames;
    }
}
