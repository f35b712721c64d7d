/*
 * Volume flags stored as a uint, one bit each; no member uses 0x200 to 0x800, so after BitLocker
 * at 0x100 the next flag, Raw, is 0x1000.
 */
using System;

namespace Jalderia.ObjectModel.Physical
{
    [Flags]
    public enum VolumeFlags : uint
    {
        Default = 0,
        UnknownFs = 0x1,
        NoFsIntegrity = 0x2,
        Dirty = 0x4,
        Clean = 0x8,
        System = 0x10,
        ResizeUp = 0x20,
        ResizeDown = 0x40,
        NotConnected = 0x80,
        BitLocker = 0x100,
        Raw = 0x1000,
        NeedReplay = 0x2000,
        Msr = 0x4000
    }
}
