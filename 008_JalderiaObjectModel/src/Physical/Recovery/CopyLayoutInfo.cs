/*
 * Pairs a source disk with a target disk. Equals defers to each disk's own Equals, so a physical
 * source disk is compared with all its partitions and layout bytes.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Data class containing 2 devices (source and target).
    /// </summary>
    [Serializable]
    public sealed class CopyLayoutInfo
    {
        public BaseDiskInfo SourceDisk { get; set; }

        public TargetDiskInfo TargetDisk { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as CopyLayoutInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            // Both disks must be non-null on this instance, since their Equals is called directly.
            return SourceDisk.Equals(val.SourceDisk) && TargetDisk.Equals(val.TargetDisk);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(@"{0}""SourceDisk"":{2}, ""TargetDisk"":{3}{1}", "{", "}", SourceDisk, TargetDisk);
        }
    }
}
