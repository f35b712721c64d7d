/*
 * Exposes the original DataUnit behind a snapshot unit.
 */
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup

{
    public interface IVssSnapshotDataUnit
    {
        DataUnit OriginalUnit { get; }
    }
}
