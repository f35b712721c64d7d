/*
 * Describes a physical disk: its identity and geometry, the raw Layout bytes, MBR or GPT
 * identifiers and a typed array of partitions. The typed Partitions property hides the base one
 * but stores into it, so BaseDiskInfo.Equals compares the same array. IsEmpty is derived from the
 * partition flags and is itself part of Equals. Clone copies geometry, layout bytes and partitions
 * into new objects. ToString nests the geometry and partition strings.
 */
using System;
using System.Linq;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical
{
    [Serializable]
    public sealed class PhysicalDiskInfo : BaseDiskInfo
    {
        public String FirmwareRevision { get; set; }

        public ulong FirstUsableSector { get; set; }

        public DiskGeometry Geometry { get; set; }

        public Guid GptGuid { get; set; }

        /// <summary>
        /// Covers three cases: no partitions at all, exactly one partition, or several partitions
        /// that must each count as free.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (Partitions == null || !Partitions.Any())
                {
                    return true;
                }

                // Disk having only one partition with (Asr | EntireDisk) flags
                if (Partitions.Count() == 1)
                {
                    var p = Partitions.First();
                    // For a single partition, the Asr flag alone makes the disk empty. Otherwise
                    // EntireDisk must be set with Lvm clear: EntireDisk|Lvm masks to a value that
                    // differs from EntireDisk, so it gives false.
                    return ((p.Properties & PartitionFlags.Asr) > 0)
                           || ((p.Properties & (PartitionFlags.Lvm | PartitionFlags.EntireDisk)) == PartitionFlags.EntireDisk);
                }

                // All partitions must be either unallocated or MSR type
                return Partitions.All(
                    ptn => ((ptn.Properties & PartitionFlags.Unallocated) != 0)
                           || ((LayoutType == LayoutType.GPT) && ((ptn.Properties & PartitionFlags.Msr) != 0)));
            }
        }

        public ulong LastUsableSector { get; set; }

        /// <summary>
        /// Sector header
        /// </summary>
        public Byte[] Layout { get; set; }

        public LayoutType LayoutType { get; set; }

        public uint MbrId { get; set; }

        public String Model { get; set; }

        public String Model2 { get; set; }

        /// <summary>
        /// The getter casts the base array back. This works because the setter stores a
        /// PhysicalPartitionInfo[] there, and through array covariance the base property keeps that
        /// runtime type.
        /// </summary>
        public new PhysicalPartitionInfo[] Partitions
        {
            get { return (PhysicalPartitionInfo[])base.Partitions; }
            set { base.Partitions = value; }
        }

        public DiskFlags Properties { get; set; }

        public String SerialNumber { get; set; }

        public ulong Size { get; set; }

        public override object Clone()
        {
            // Geometry and Partitions are cloned without null checks, so both must be set before
            // calling Clone. Layout is copied with ToArray so the clone holds its own byte array,
            // and a null Layout stays null.
            return new PhysicalDiskInfo
            {
                FirmwareRevision = this.FirmwareRevision,
                FirstUsableSector = this.FirstUsableSector,
                Geometry = (DiskGeometry)this.Geometry.Clone(),
                GptGuid = this.GptGuid,
                LastUsableSector = this.LastUsableSector,
                Layout = (this.Layout == null) ? null : this.Layout.ToArray(),
                LayoutType = LayoutType,
                MbrId = this.MbrId,
                Model = this.Model,
                Model2 = this.Model2,
                Number = this.Number,
                Partitions = this.Partitions.Select(part => (PhysicalPartitionInfo)part.Clone()).ToArray(),
                Properties = this.Properties,
                SerialNumber = this.SerialNumber,
                Size = this.Size
            };
        }

        public override bool Equals(object obj)
        {
            var val = obj as PhysicalDiskInfo;


            // base.Equals already covers the disk number and partitions. The null check on val
            // also rejects other BaseDiskInfo subclasses.
            if (ReferenceEquals(val, null) || !base.Equals(obj))
            {
                return false;
            }

            // Layouts match when both are null or both hold the same bytes in the same order; one
            // null and one set is a mismatch.
            var layoutsAreEqual = (Layout != null && val.Layout != null && Layout.SequenceEqual(val.Layout))
                                  || (Layout == null && val.Layout == null);

            // Geometry is compared through its own Equals, so it must be non-null on this disk.
            // String.Equals treats two null text fields as equal.
            return (layoutsAreEqual
                    && FirstUsableSector == val.FirstUsableSector
                    && GptGuid == val.GptGuid
                    && IsEmpty == val.IsEmpty
                    && LastUsableSector == val.LastUsableSector
                    && LayoutType == val.LayoutType
                    && MbrId == val.MbrId
                    && Properties == val.Properties
                    && Size == val.Size
                    && Geometry.Equals(val.Geometry)
                    && String.Equals(FirmwareRevision, val.FirmwareRevision, StringComparison.InvariantCulture)
                    && String.Equals(Model, val.Model, StringComparison.InvariantCulture)
                    && String.Equals(Model2, val.Model2, StringComparison.InvariantCulture)
                    && String.Equals(SerialNumber, val.SerialNumber, StringComparison.InvariantCulture));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The sixth field depends on LayoutType: MBR disks write "MbrId":n and every other
            // layout writes "GptGuid":"guid". Partitions are joined with ", " inside the brackets.
            return String.Format(@"{0}""Number"":{2}, ""Size"":{3}, ""LayoutType"":""{4}"", {5}, ""Geometry"":{6}, ""FirstUsableSector"":{7}, ""LastUsableSector"":{8}, ""Model"":""{9}"", ""Model2"":""{10}"", ""FirmwareRevision"":""{11}"", ""SerialNumber"":""{12}"", ""Partitions"":[{13}]{1}", "{", "}", Number, Size, LayoutType, (LayoutType == LayoutType.MBR) ? @"""MbrId"":" + MbrId.ToString() : @"""GptGuid"":""" + GptGuid.ToString() + "\"", Geometry, FirstUsableSector, LastUsableSector, Model, Model2, FirmwareRevision, SerialNumber, String.Join(", ", Partitions.Select(partition => partition.ToString())));
        }
    }
}
