/*
 * Describes one physical disk by number, model, serial, sector size, total size and state flags.
 */
using System;

namespace Jalderia.Common {
    [Serializable]
    public struct JalderiaPhysicalDiskInfo {
        public uint number;
        public string model;
        public string serialNumber;
        public uint sectorSize;
        public ulong size;
        public JalderiaPhysicalDiskFlags flags;
    }
}
