/*
 * Layout-copy command fixed to the CopyWholeLayout type; all its data and behaviour come from
 * CopyLayoutCommand.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class CopyWholeLayoutCommand : CopyLayoutCommand
    {
        public CopyWholeLayoutCommand(CopyLayoutInfo copyLayoutInfo) : base(RecoveryCommandType.CopyWholeLayout, copyLayoutInfo) { }
    }
}
