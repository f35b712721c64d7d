/*
 * Layout-copy command fixed to the CopyLayoutMetadata type; all its data and behaviour come from
 * CopyLayoutCommand.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class CopyLayoutMetadataCommand : CopyLayoutCommand
    {
        public CopyLayoutMetadataCommand(CopyLayoutInfo copyLayoutInfo) : base(RecoveryCommandType.CopyLayoutMetadata, copyLayoutInfo) { }
    }
}
