/*
 * Command of type InformUnmappedSource that carries only a source disk. Equality needs the same
 * type and disks that are equal by the disk's own Equals.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class InformUnmappedSourceCommand : RecoveryCommand
    {
        public InformUnmappedSourceCommand(BaseDiskInfo sourceDisk) : base(RecoveryCommandType.InformUnmappedSource)
        {
            SourceDisk = sourceDisk;
        }

        public BaseDiskInfo SourceDisk { get; private set; }

        public override string ToString()
        {
            return String.Format("{0}{2}, \"SourceDisk\":{3}{1}",
                "{", "}", base.ToString(), SourceDisk);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // SourceDisk.Equals dispatches to the runtime disk class, so a PhysicalDiskInfo source
            // is compared with all its fields.
            return base.EqualsCommand(other) && SourceDisk.Equals((((InformUnmappedSourceCommand)other)).SourceDisk);
        }
    }
}
