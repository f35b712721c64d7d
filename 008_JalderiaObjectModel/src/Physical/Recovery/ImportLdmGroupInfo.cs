/*
 * Holds a group name that is compared case-insensitively under the invariant culture, so names
 * differing only in letter case are equal.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class ImportLdmGroupInfo
    {
        public String GroupName { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, this))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var val = obj as ImportLdmGroupInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            // GroupName must be non-null on this instance, while a null name on the other side
            // simply gives false.
            return GroupName.Equals(val.GroupName, System.StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(@"{0}""GroupName"":""{2}""{1}", "{", "}", GroupName);
        }
    }
}
