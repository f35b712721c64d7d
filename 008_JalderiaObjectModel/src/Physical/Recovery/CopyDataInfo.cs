/*
 * Equals compares a chosen set of identifying values rather than whole objects. These are the two
 * disk numbers, the target disk state, the disk number, number and size of each partition, and the
 * volume item compared byte by byte. ToString nests each part's own text.
 */
using System;
using Jalderia.Common;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Data class containing volume and 2 devices (source and target).
    /// </summary>
    [Serializable]
    public sealed class CopyDataInfo
    {
        public BaseDiskInfo SourceDisk { get; set; }

        public BasePartitionInfo SourcePartition { get; set; }

        public TargetDiskInfo TargetDisk { get; set; }

        public BasePartitionInfo TargetPartition { get; set; }

        public JalderiaMetaItemInfo Volume { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as CopyDataInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            // All four disk and partition references must be non-null on both sides, since each
            // one is dereferenced. Other fields, such as partition volumes, layout bytes or disk
            // names, do not affect the result.
            return SourceDisk.Number == val.SourceDisk.Number
                   && TargetDisk.State == val.TargetDisk.State
                   && TargetDisk.Number == val.TargetDisk.Number
                   && SourcePartition.DiskNumber == val.SourcePartition.DiskNumber
                   && SourcePartition.Number == val.SourcePartition.Number
                   && SourcePartition.Size == val.SourcePartition.Size
                   && TargetPartition.DiskNumber == val.TargetPartition.DiskNumber
                   && TargetPartition.Number == val.TargetPartition.Number
                   && TargetPartition.Size == val.TargetPartition.Size
                   && CompareVolumeMetaitems(Volume, val.Volume);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Unlike the disk and partition parts, the volume's text is wrapped in quotes.
            return String.Format(@"{0}""SourceDisk"":{2}, ""SourcePartition"":{3}, ""TargetDisk"":{4}, ""TargetPartition"":{5}, ""Volume"":""{6}""{1}", "{", "}", SourceDisk, SourcePartition, TargetDisk, TargetPartition, Volume);
        }

        /// <summary>
        /// The two volume items are compared with a binary comparer of the JalderiaMetaItemInfo
        /// type, not with that type's own Equals.
        /// </summary>
        private static bool CompareVolumeMetaitems(JalderiaMetaItemInfo left, JalderiaMetaItemInfo right)
        {
            var bitwiseComparer = new ReferenceTypeBinaryComparer<JalderiaMetaItemInfo>();

            return bitwiseComparer.Equals(left, right);
        }
    }
}
