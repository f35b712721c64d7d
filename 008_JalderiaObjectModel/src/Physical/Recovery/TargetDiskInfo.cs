/*
 * Base for target disk descriptions, identified by disk number and state. Name plays no part in
 * Equals or GetHashCode, which both use only those two fields.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public abstract class TargetDiskInfo
    {
        public uint Number { get; set; }

        public String Name { get; set; }

        public TargetDiskState State { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as TargetDiskInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            return Number == val.Number && State == val.State;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication by 397 wrap around instead of throwing under
                // overflow checking. Scaling the number's hash before the XOR spreads number and
                // state over different bits.
                return (Number.GetHashCode() * 397) ^ EqualityComparer<TargetDiskState>.Default.GetHashCode(State);
            }
        }

        public override string ToString()
        {
            // Returns a fragment without braces, which DynamicTargetDiskInfo embeds inside its own
            // object.
            return String.Format(@"""Number"":{0}, ""State"":""{1}""", Number, State);
        }
    }
}
