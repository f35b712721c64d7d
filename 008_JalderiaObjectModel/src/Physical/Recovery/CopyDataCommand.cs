/*
 * Command of type CopyData that carries a CopyDataInfo. Two such commands are equal when the types
 * match and their CopyDataInfo values are equal. ToString appends the info to the base type
 * fragment.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class CopyDataCommand : RecoveryCommand
    {
        public CopyDataCommand(CopyDataInfo copyDataInfo) : base(RecoveryCommandType.CopyData)
        {
            CopyDataInfo = copyDataInfo;
        }

        public CopyDataInfo CopyDataInfo { get; private set; }

        public override string ToString()
        {
            return String.Format("{0}{2}, \"CopyDataInfo\":{3}{1}",
                "{", "}", base.ToString(), CopyDataInfo);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The cast is reached only after base.EqualsCommand has matched the types, and
            // CopyData is the type this class passes to the base constructor.
            return base.EqualsCommand(other) && CopyDataInfo.Equals(((CopyDataCommand)other).CopyDataInfo);
        }
    }
}
