/*
 * A batch processor variant that carries a settable flag for a broken local backup and updates its
 * totals with a recovered version key and size.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using VALSAFEN.Client.Core.Engines.Domain;
    using DorbeVex.ObraLio.Contracts;

    public interface IRecoveryWebFileBatchProcessor : IRecoveryBatchProcessor, IRecoveryProcessor
    {
        bool IsLocalBackupBroken { get; set; }

        void UpdateDynamicTotalInfo( string recoveredVersionKey, long currentVersionSize );
    }
}
