using System;
using Jalderia.Base;

namespace Jalderia.ObjectModel.DataStorage.ItemMetadata
{
    /// <summary>
    /// Structure contains virtual disk and virtual volume backup data request info
    /// from <see cref="DataItem.Info"/> in <see cref="DataItem.IsVirtual"/> case
    /// </summary>
    [Serializable]
    public struct VimDiskItemInfo
    {
        /// <summary>
        /// Index of virtual disk in measured from VirtualBIOS. Based at 0. 
        /// </summary>
        public int Index;
    }

    /// <summary>
    /// Structure contains virtual volume backup data request info
    /// from <see cref="DataItem.Info"/> in <see cref="DataItem.IsVirtual"/> case
    /// </summary>
    [Serializable]
    public struct VimVolumeItemInfo
    {
        /// <summary>
        /// Volume partitioning type. Only disk offset is supported yet.
        /// </summary>
        public VimPartitionType PartitionType;
        /// <summary>
        /// Index of holding physical disk measured from VirtualBIOS. Based at 0. 
        /// </summary>
        public int DiskIndex;
        /// <summary>
        /// Offset from disk beginning in bytes.
        /// </summary>
        public UInt64 Offset;
        /// <summary>
        /// GUID of the volume in VirtualBIOS.
        /// </summary>
        public String Uuid;
    }

    /// <summary>
    /// VIM volume partitioning type. <see cref="VimVolumeItemInfo.PartitionType"/>
    /// </summary>
    public enum VimPartitionType
    {
        /// <summary>
        /// Volume is addressed by the offset from the disk beginnings
        /// </summary>
        DiskOffset,
        /// <summary>
        /// Volume is a part of LDM Disk Group.
        /// </summary>
        LDM,
        /// <summary>
        /// Not supported yet, for future uses.
        /// </summary>
        LVM,
    }
}
