/*
 * Disk state flags on a uint base; Removable and Offline together give 3.
 */
using System;

namespace Jalderia.Common {
    [Serializable]
    [Flags]
    public enum JalderiaPhysicalDiskFlags : uint {
        Default = 0x0,
        Removable = 0x1,
        Offline = 0x2,
    }
}
