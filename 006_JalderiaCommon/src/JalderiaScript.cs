/*
 * Two serializable emulation parameter structs, each pairing a StorageId with a CatalogId. The
 * first adds a config file path and an increment cap; the second adds an item name, a stream name
 * and a 64-bit stream size.
 */
using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Volume backup emulation parameter
    /// </summary>
    [Serializable]
    public struct JalderiaVolumeBackupEmulationParam
    {
        public Guid StorageId;
        public Guid CatalogId;
        public string ConfigFilePath;
        public uint MaxIncrementCount;
    }

    /// <summary>
    /// Agent emulation params
    /// </summary>
    [Serializable]
    public struct JalderiaRawEmulationRule
    {
        public Guid StorageId;
        public Guid CatalogId;
        public string ItemName;
        public string StreamName;
        public UInt64 StreamSize;
    }
}
