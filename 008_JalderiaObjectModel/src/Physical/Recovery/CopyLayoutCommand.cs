/*
 * Shared base for the two layout-copy commands. The protected constructor takes the command type
 * from the subclass, so CopyLayoutMetadataCommand and CopyWholeLayoutCommand share the
 * CopyLayoutInfo property, its ToString and its equality.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public class CopyLayoutCommand : RecoveryCommand
    {
        protected CopyLayoutCommand(RecoveryCommandType type, CopyLayoutInfo copyLayoutInfo) : base(type)
        {
            CopyLayoutInfo = copyLayoutInfo;
        }

        public CopyLayoutInfo CopyLayoutInfo { get; private set; }

        public override string ToString()
        {
            return String.Format(
                "{0}{2}, \"CopyLayoutInfo\":{3}{1}",
                "{",
                "}",
                base.ToString(),
                CopyLayoutInfo);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The Type match comes first, so commands of the two subclasses are never equal, and
            // the cast to CopyLayoutCommand holds for either one.
            return base.EqualsCommand(other) && CopyLayoutInfo.Equals(((CopyLayoutCommand)other).CopyLayoutInfo);
        }
    }
}
