/*
 * Partition flags, one bit each. Asr, 0x2000, is listed after the Gpt bits but sits just above
 * Aligned, 0x1000, while the Gpt bits start at 0x1000000.
 */
using System;

namespace Jalderia.ObjectModel.Physical
{
    [Flags]
    public enum PartitionFlags
    {
        None = 0,
        Dynamic = 0x1,
        Extended = 0x2,
        Unallocated = 0x4,
        Formatted = 0x8,
        Msr = 0x10,
        Oem = 0x20,
        Lvm = 0x40,
        Bootable = 0x80,
        EntireDisk = 0x100,
        NotConnected = 0x200,
        Logical = 0x400,
        Efi = 0x800,
        Aligned = 0x1000,
        GptHidden = 0x1000000,
        GptPlatform = 0x2000000,
        GptNoLetter = 0x4000000,
        Asr = 0x2000,
    }
}
