namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Slipstream-specific interface.
    /// </summary>
    public interface IRecoveryWebFileBatchProcessor : IRecoveryBatchProcessor, IRecoveryProcessor
    {
        /// <summary>
        /// In case when failover is enabled and cloud recovery failed at some point then processor will complete recovery from cloud backup. 
        /// </summary>
        bool IsLocalBackupBroken { get; set; }

        /// <summary>
        /// Adds a version whose size was not known at start to the totals.
        /// </summary>
        void UpdateDynamicTotalInfo(string recoveredVersionKey, long currentVersionSize);
    }
}
