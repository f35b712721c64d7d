/*
 * Pairs a physical target disk and a partition with a KeepSize flag. Equals compares the flag, the
 * whole target disk, and only the partition's disk number, number, offset, flags and size.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Data class containing device and basic information about partition that should be created on it.
    /// </summary>
    [Serializable]
    public sealed class CreatePartitionInfo
    {
        public bool KeepSize { get; set; }

        public PhysicalTargetDiskInfo TargetDisk { get; set; }

        public PhysicalPartitionInfo TargetPartition { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as CreatePartitionInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            // The target partition's GPT identifiers, MBR type and volume are left out, so two
            // requests that differ only there are equal.
            return KeepSize == val.KeepSize
                   && TargetDisk.Equals(val.TargetDisk)
                   && TargetPartition.DiskNumber == val.TargetPartition.DiskNumber
                   && TargetPartition.Number == val.TargetPartition.Number
                   && TargetPartition.Offset == val.TargetPartition.Offset
                   && TargetPartition.Properties == val.TargetPartition.Properties
                   && TargetPartition.Size == val.TargetPartition.Size;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // KeepSize is written in quotes, giving "KeepSize":"True" or "KeepSize":"False".
            return String.Format(@"{0}""TargetDisk"":{2}, ""TargetPartition"":{3}, ""KeepSize"":""{4}""{1}", "{", "}", TargetDisk, TargetPartition, KeepSize);
        }
    }
}
