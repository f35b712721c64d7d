/*
 * Command of type CreateLayout carrying a CreateLayoutInfo. It equals another command only when
 * both have this type and their CreateLayoutInfo values are equal.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class CreateLayoutCommand : RecoveryCommand
    {
        public CreateLayoutCommand(CreateLayoutInfo createLayoutInfo) : base(RecoveryCommandType.CreateLayout)
        {
            CreateLayoutInfo = createLayoutInfo;
        }

        public CreateLayoutInfo CreateLayoutInfo { get; private set; }

        public override string ToString()
        {
            return String.Format("{0}{2}, \"CreateLayoutInfo\":{3}{1}",
                "{", "}", base.ToString(), CreateLayoutInfo);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The cast runs only after the types have matched, and this class is the one that
            // passes CreateLayout to the base constructor.
            return base.EqualsCommand(other) && CreateLayoutInfo.Equals(((CreateLayoutCommand)other).CreateLayoutInfo);
        }
    }
}
