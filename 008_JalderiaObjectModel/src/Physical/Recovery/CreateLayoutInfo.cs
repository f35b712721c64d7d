/*
 * Two instances are equal when their target disks are equal by TargetDiskInfo.Equals and their
 * layout types match. ToString writes the layout type in quotes.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Data class containing device and type of layout that should be created on it.
    /// </summary>
    [Serializable]
    public sealed class CreateLayoutInfo
    {
        public LayoutType LayoutType { get; set; }

        public TargetDiskInfo TargetDisk { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as CreateLayoutInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            // TargetDisk must be non-null on this instance. Its Equals compares disk number and
            // state, plus any fields a subclass such as DynamicTargetDiskInfo adds.
            return TargetDisk.Equals(val.TargetDisk) && LayoutType == val.LayoutType;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(@"{0}""TargetDisk"":{2}, ""LayoutType"":""{3}""{1}", "{", "}", TargetDisk, LayoutType);
        }
    }
}
