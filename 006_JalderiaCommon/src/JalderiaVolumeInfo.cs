using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent volume to  which is filled by client and recive as paclage with task
    /// </summary>
    [Serializable]
    public struct JalderiaVolumeInfo
    {
        /// <summary>
        /// Volume identifier. E.g. or "C:"
        /// </summary>
        public string Name;
        /// <summary>
        /// Volume meaning description
        /// HDD, RamDisk, CD-ROM, mapped disk etc.
        /// </summary>
        public string Label;
        /// <summary>
        /// Volume file system name. "NTFS". "FAT32"
        /// </summary>
        public string FileSystem;
        /// <summary>
        /// Volume size in bytes
        /// </summary>
        public ulong Size;
        /// <summary>
        /// Volume free space in bytes
        /// </summary>
        public ulong FreeSpace;
    };
}
