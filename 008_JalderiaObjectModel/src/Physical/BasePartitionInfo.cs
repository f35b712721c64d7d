/*
 * Base for partition descriptions, identifying a partition by disk number, partition number, size
 * and volume. PhysicalPartitionInfo extends Equals by calling this one first. It extends ToString
 * by placing this field list inside its own braces.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical
{
    [Serializable]
    public abstract class BasePartitionInfo : System.ICloneable
    {
        protected BasePartitionInfo() { }

        public abstract object Clone();

        public uint DiskNumber { get; set; }

        public uint Number { get; set; }

        public ulong Size { get; set; }

        public VolumeInfo Volume { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as BasePartitionInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            // Object.Equals treats two null volumes as equal and, when both are set, defers to
            // VolumeInfo's own Equals.
            return DiskNumber == val.DiskNumber && Number == val.Number && Size == val.Size && Object.Equals(Volume, val.Volume);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(@"""Number"":{0}, ""DiskNumber"":{1}, ""Size"":{2}, ""Volume"":{4}", Number, DiskNumber, Size, "{", Volume, "}");
        }
    }
}
