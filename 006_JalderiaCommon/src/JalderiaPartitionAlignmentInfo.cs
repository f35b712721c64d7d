/*
 * Serializable struct describing one partition's place on a disk, its total and free sizes and its
 * alignment flags, with ToString giving a one-line summary.
 */
using System;
using System.IO;

namespace Jalderia.Common
{
    /// <summary>
    /// Represents partition alignment information in machine-independent fashion
    /// </summary>
    [Serializable]
    public struct JalderiaPartitionAlignmentInfo
    {
        #region Data
        public string[] diskPath;
        public uint diskNumber; // Disk number from PhysicalDiskNDrive
        public uint partitionNumber;
        public string displayName;
        public ulong size;
        public ulong freeSize;
        public JalderiaAlignmentFlag flags;
        public string backingDevice; // Set if flags & JalderiaAlignmentFlag.DynamicDrive, e.g. "\\Device\\Harddisk3\\DP(2)0xbf70c7400-2\\gdydiskhd3"
        #endregion // Data

        #region Printable
        public override string ToString()
        {
            // The diskPath segments are joined with Path.Combine, and a null diskPath or
            // displayName prints as empty; backingDevice is not included in the text.
            return String.Format("diskPath = {0}, diskNumber = {1}, partitionNumber = {2}, displayName = {3}, size = {4}, freeSize = {5}, flags = {6}",
                (diskPath == null) ? "" : Path.Combine(diskPath), diskNumber, partitionNumber, displayName ?? "", size, freeSize, flags);
        }
        #endregion // Printable
    }
}
