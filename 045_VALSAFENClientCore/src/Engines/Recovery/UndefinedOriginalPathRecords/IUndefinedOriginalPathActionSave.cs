/*
 * Save action settings: the recovery path and whether the original path is included.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery.UndefinedOriginalPathRecords
{
    public interface IUndefinedOriginalPathActionSave
    {
        string RecoveryPath { get; }

        bool OriginalPathInclude { get; }
    }
}
