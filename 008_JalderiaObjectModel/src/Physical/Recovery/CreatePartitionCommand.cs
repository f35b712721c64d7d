/*
 * Command of type CreatePartition that carries a CreatePartitionInfo. It is compared through the
 * base type check followed by that info's Equals, and printed as the base fragment plus the info.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class CreatePartitionCommand : RecoveryCommand
    {
        public CreatePartitionCommand(CreatePartitionInfo createPartitionInfo) : base(RecoveryCommandType.CreatePartition)
        {
            CreatePartitionInfo = createPartitionInfo;
        }

        public CreatePartitionInfo CreatePartitionInfo { get; private set; }

        public override string ToString()
        {
            return String.Format("{0}{2}, \"CreateParitionInfo\":{3}{1}",
                "{", "}", base.ToString(), CreatePartitionInfo);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The cast is reached only after base.EqualsCommand confirms that both commands have
            // the CreatePartition type.
            return base.EqualsCommand(other) && CreatePartitionInfo.Equals(((CreatePartitionCommand)other).CreatePartitionInfo);
        }
    }
}
