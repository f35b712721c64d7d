/*
 * Command of type InformIncorrectTarget that wraps an IncorrectTargetInfo. Two such commands are
 * equal when the base type check passes and their infos compare equal. ToString nests the info
 * after the type.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class InformIncorrectTargetCommand : RecoveryCommand
    {
        public InformIncorrectTargetCommand(IncorrectTargetInfo incorrectTargetInfo) : base(RecoveryCommandType.InformIncorrectTarget)
        {
            IncorrectTargetInfo = incorrectTargetInfo;
        }

        public IncorrectTargetInfo IncorrectTargetInfo { get; private set; }

        public override string ToString()
        {
            return String.Format("{0}{2}, \"IncorrectTargetInfo\":{3}{1}",
                "{", "}", base.ToString(), IncorrectTargetInfo);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The cast follows the type match in base.EqualsCommand, which the && evaluates first.
            return base.EqualsCommand(other) && IncorrectTargetInfo.Equals(((InformIncorrectTargetCommand)other).IncorrectTargetInfo);
        }
    }
}
