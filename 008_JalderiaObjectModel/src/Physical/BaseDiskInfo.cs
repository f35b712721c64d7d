/*
 * Base for disk descriptions. Equals treats two disks as equal when their Number matches and their
 * Partitions arrays match element by element, in order. BasePartitionInfoComparer passes each pair
 * to the partitions' own virtual Equals, so fields added by subclasses are compared too.
 */
using System;
using System.Linq;


#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical
{
    [Serializable]
    public abstract class BaseDiskInfo : System.ICloneable
    {
        protected BaseDiskInfo() { }

        public abstract object Clone();

        public uint Number { get; set; }

        /// <summary>
        /// Only subclasses can set this. Equals needs it non-null on both disks, and partition
        /// order matters: [p1, p2] and [p2, p1] are not equal.
        /// </summary>
        public BasePartitionInfo[] Partitions { get; protected set; }

        public override bool Equals(object obj)
        {
            var val = obj as BaseDiskInfo;

            if(ReferenceEquals(val, null))
            {
                return false;
            }

            if(ReferenceEquals(this, val))
            {
                return true;
            }

            return Number == val.Number && Partitions.SequenceEqual(val.Partitions, new BasePartitionInfoComparer());
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }


    class BasePartitionInfoComparer : System.Collections.Generic.IEqualityComparer<BasePartitionInfo>
    {
        public bool Equals(BasePartitionInfo x, BasePartitionInfo y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(BasePartitionInfo x)
        {
            return x.GetHashCode();
        }
    }
}
