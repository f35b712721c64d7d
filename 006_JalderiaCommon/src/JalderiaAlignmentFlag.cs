using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Flags indicate requirements of the partition alignment.
    /// </summary>
    [Flags]
    [Serializable]
    public enum JalderiaAlignmentFlag : uint
    {
        /// <summary>
        /// Flag combinations are allowed. For example, 1 | 2 = 3 means alignment is needed and a
        /// reboot is required.
        /// </summary>
        Unknown = 0,
        AlignmentRequired = 1 << 0,
        RebootRequired = 1 << 1,
        AlreadyAligned = 1 << 2,
        NotSupported = 1 << 3,
        Corrupted = 1 << 4,
    }
}
