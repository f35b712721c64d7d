/*
 * Adds GPT identifiers, MBR type, byte offset and flags to the base partition description. Equals,
 * ToString and Clone each handle the base fields as well as these.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical
{
    [Serializable]
    public sealed class PhysicalPartitionInfo : BasePartitionInfo
    {
        public Guid GptGuid { get; set; }

        public Guid GptTypeGuid { get; set; }

        public uint MbrType { get; set; }

        /// <summary>
        /// Offset in bytes from the start of the disk
        /// </summary>
        public ulong Offset { get; set; }

        public PartitionFlags Properties { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as PhysicalPartitionInfo;

            // base.Equals covers disk number, number, size and volume. Returning false when val is
            // null also makes a plain base instance or another subclass unequal.
            if (ReferenceEquals(val, null) || !base.Equals(obj))
            {
                return false;
            }

            return GptGuid == val.GptGuid
                   && GptTypeGuid == val.GptTypeGuid
                   && MbrType == val.MbrType
                   && Offset == val.Offset
                   && Properties == val.Properties;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The base fragment has no braces of its own, so it goes in as {2} inside this
            // object's braces.
            return String.Format(@"{0}{2}, ""GptGuid"":""{3}"", ""GptTypeGuid"":""{4}"", ""MbrType"":{5}, ""Offset"":{6}, ""Properties"":""{7}""{1}", "{", "}", base.ToString(), GptGuid, GptTypeGuid, MbrType, Offset, Properties);
        }

        public override object Clone()
        {
            // Volume is copied through its own Clone when present and left null otherwise.
            return new PhysicalPartitionInfo
            {
                DiskNumber = this.DiskNumber,
                GptGuid = this.GptGuid,
                GptTypeGuid = this.GptTypeGuid,
                MbrType = this.MbrType,
                Number = this.Number,
                Offset = this.Offset,
                Properties = this.Properties,
                Size = this.Size,
                Volume = this.Volume == null ? null : (VolumeInfo)this.Volume.Clone()
            };
        }
    }
}
