/*
 * Target disk description that adds a UUID, a flag and two lists of physical disk numbers to the
 * base number and state. Equals builds on the base check. It treats each list as equal only when
 * both are null, or both hold the same numbers in the same order.
 */
using System;
using System.Linq;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class DynamicTargetDiskInfo : TargetDiskInfo
    {
        public Boolean IsBunchOfPhysicalDisks { get; set; }

        public UInt32[] PhysicalDisksInUse { get; set; }

        public UInt32[] PhysicalDisks { get; set; }

        public String Uuid { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as DynamicTargetDiskInfo;

            if (ReferenceEquals(val, null) || !base.Equals(obj))
            {
                return false;
            }

            // Uuid must be non-null on this instance because its Equals is called directly, and
            // the comparison is case-sensitive.
            var equals =  this.IsBunchOfPhysicalDisks == val.IsBunchOfPhysicalDisks
                   && this.Uuid.Equals(val.Uuid, StringComparison.InvariantCulture);

            if(this.PhysicalDisks != null && val.PhysicalDisks != null)
            {
                // Order counts, so [0, 1] and [1, 0] are different lists.
                equals &= this.PhysicalDisks.SequenceEqual(val.PhysicalDisks);
            }
            else
            {
                // If one list is null and the other is set, even to an empty array, the result is
                // false.
                equals &= this.PhysicalDisks == null && val.PhysicalDisks == null;
            }


            if(this.PhysicalDisksInUse != null && val.PhysicalDisksInUse != null)
            {
                equals &= this.PhysicalDisksInUse.SequenceEqual(val.PhysicalDisksInUse);
            }
            else
            {
                equals &= this.PhysicalDisksInUse == null && val.PhysicalDisksInUse == null;
            }

            return equals;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(@"{0}{2}, ""Uuid"":""{3}"", ""IsBunchOfPhysicalDisks"":""{4}"", ""Physical disks"":[{5}], ""Physical disks used by volumes"":[{6}]{1}", "{", "}", base.ToString(), Uuid, IsBunchOfPhysicalDisks, String.Join(", ", PhysicalDisks), String.Join(", ", PhysicalDisksInUse));
        }
    }
}
