using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Restores one batch of backed-up files from the backup server, file by file, through
    /// RecoveryFileProcessor with one web data cache for the batch. A file that fails is reported
    /// by its processor and the batch goes on; a cancel ends the batch.
    /// </summary>
    public class RecoveryBatchProcessor : RecoveryBatchProcessorBase, IRecoveryWebFileBatchProcessor
    {
        private static readonly object OverrideSync = new object();
        private readonly Dictionary<string, long> _dynamicTotal = new Dictionary<string, long>();

        public RecoveryBatchProcessor(IRecoverySession recoverySession)
            : base(recoverySession)
        {
        }

        public bool IsLocalBackupBroken { get; set; }

        /// <summary>
        /// When every version is restored, each version counts as one file of the batch.
        /// </summary>
        public void UpdateDynamicTotalInfo(string recoveredVersionKey, long currentVersionSize)
        {
            lock (_dynamicTotal)
                _dynamicTotal[recoveredVersionKey] = currentVersionSize;
        }

        public override int TotalCount
        {
            get { lock (_dynamicTotal) return Math.Max(base.TotalCount, _dynamicTotal.Count); }
        }

        public override long TotalSize
        {
            get { lock (_dynamicTotal) return Math.Max(base.TotalSize, _dynamicTotal.Values.Sum()); }
        }

        /// <summary>
        /// Override questions of all batches are asked one at a time.
        /// </summary>
        public override bool ExecuteOverrideAction(Func<bool> overrideAction)
        {
            lock (OverrideSync)
                return overrideAction();
        }

        public override void Pause()
        {
            State = States.Pause;
        }

        public override void Resume()
        {
            State = States.Recovery;
        }

        public override void Recover()
        {
            var cache = new RecoveryWebDataCache(this, Batch);
            foreach (DataUnit dataUnit in Batch)
            {
                if (IsStop())
                    break;
                try
                {
                    new RecoveryFileProcessor(dataUnit, this, cache).Recover();
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    // RecoveryFileProcessor has reported the file as failed.
                    Log.Debug(e.Message);
                }
            }
        }
    }
}
