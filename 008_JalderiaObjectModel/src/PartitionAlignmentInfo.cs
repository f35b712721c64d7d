using System;
using System.Collections.Generic;
using Jalderia.Common;

#pragma warning disable 1591

namespace Jalderia.ObjectModel
{
    /// <summary>
    /// Data structure storing partition alignment information.
    /// </summary>
    [Serializable]
    public sealed class PartitionAlignmentInfo
    {
        /// <summary>
        /// All setters are internal, so code outside this assembly can read alignment data but
        /// cannot change it.
        /// </summary>
        public string BackingDevice { get; internal set; }

        public uint DiskNumber { get; internal set; }

        public IEnumerable<string> DiskPath { get; internal set; }

        public string DisplayName { get; internal set; }

        /// <summary>
        /// Alignment of the partition.
        /// </summary>
        public JalderiaAlignmentFlag Flags { get; internal set; }

        /// <summary>
        /// FreeSize is unsigned like Size, so it can never go below zero.
        /// </summary>
        public ulong FreeSize { get; internal set; }

        public uint PartitionNumber { get; internal set; }

        /// <summary>
        /// Total partition's size in bytes.
        /// </summary>
        public ulong Size { get; internal set; }
    }
}
