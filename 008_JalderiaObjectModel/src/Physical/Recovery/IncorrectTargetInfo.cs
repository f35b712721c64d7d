/*
 * Links a source disk, a target disk and a list of volume items. Equals requires the disks to be
 * equal by their own Equals and the volumes to match in the same order. Each volume pair is
 * compared by ReferenceTypeBinaryComparer, not by the items' own Equals.
 */
using System;
using System.Linq;
using Jalderia.Common;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class IncorrectTargetInfo
    {
        public BaseDiskInfo SourceDisk { get; set; }

        public TargetDiskInfo TargetDisk { get; set; }

        public System.Collections.Generic.IEnumerable<JalderiaMetaItemInfo> Volumes { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as IncorrectTargetInfo;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            return SourceDisk.Equals(val.SourceDisk)
                   && TargetDisk.Equals(val.TargetDisk)
                   && Volumes.SequenceEqual(val.Volumes, new ReferenceTypeBinaryComparer<JalderiaMetaItemInfo>());
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Each volume's text is wrapped in quotes, and the items are joined with ", " inside
            // the brackets.
            return String.Format(@"{0}""SourceDisk"":{2}, ""TargetDisk"":{3}, ""Volumes"":[{5}]{1}", "{", "}", SourceDisk, TargetDisk, Volumes.Count(), String.Join(", ", Volumes.Select(vol => @"""" + vol.ToString() + @"""")));
        }
    }
}
