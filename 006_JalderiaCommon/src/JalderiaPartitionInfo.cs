/*
 * Locates a partition by type, disk number, offset and size, and records its sector size.
 */
using System;
using Jalderia.Base.Storage;

namespace Jalderia.Common {
    [Serializable]
    public struct JalderiaPartitionInfo {
        public PartitionType type;
        public uint diskN;
        public ulong offset;
        public ulong size;
        public uint sectorSize;
    }
}
