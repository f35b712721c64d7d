using System;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Common;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Queues data units and releases them to be processed in batches.
    /// </summary>
    public class RecoveryBatchProcessorQueueCloud : RecoveryBatchProcessorQueueBase<RecoveryBatchProcessor>
    {
        private readonly int _minBatchCount;
        private readonly long _minBatchSize;
        private readonly int _threadLimit;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recoverySession">The recovery session for the batch</param>
        /// <param name="onBatchCompleted">The completion action of existing batches</param>
        public RecoveryBatchProcessorQueueCloud(IRecoverySession recoverySession, Action<IRecoveryBatchProcessor> onBatchCompleted)
            : base(recoverySession, onBatchCompleted)
        {
            // Raises the configured batch size to at least 50, so a setting of 20 gives 50 and a
            // setting of 200 gives 200.
            _minBatchCount = Math.Max(50, ApplicationSettings.RecoveryProcessorBatchSize);
            _minBatchSize = 50.MB();
            // Read once when the queue is built, so changes to the account limit after
            // construction do not affect this queue.
            _threadLimit = RecoveryContext.Account.RecoveryThreadLimit;
        }

        /// <inheritdoc />
        public override bool TryEnqueue(DataUnit dataUnit)
        {
            // if the data unit is a local backup file recovery file
            // then it does not belong to this batch processor queue
            if (dataUnit is LocalBackup.LocalBackupRecoveryFile)
            {
                // Returning false rather than throwing lets the caller offer the item to the other
                // queue; the two type checks are exact opposites, so each data unit is accepted by
                // exactly one of them.
                return false;
            }

            Enqueue(dataUnit);

            return true;
        }

        /// <inheritdoc />
        protected override RecoveryBatchProcessor CreateNewBatchProcessor()
        {
            // Each batch gets its own processor bound to the same recovery session.
            return new RecoveryBatchProcessor(RecoverySession);
        }

        /// <inheritdoc />
        public override int MinBatchCount => _minBatchCount;

        /// <inheritdoc />
        public override int MaxBatchCount => Math.Max(MinBatchCount, 500);

        /// <inheritdoc />
        public override long MinBatchSize => _minBatchSize;

        /// <inheritdoc />
        public override int ThreadLimit => _threadLimit;
    }

    /// <summary>
    /// Queues data units and releases them to be processed in batches.
    /// </summary>
    public class RecoveryBatchProcessorQueueLocalBackup :
        RecoveryBatchProcessorQueueBase<LocalBackup.LocalBackupRecoveryBatchProcessor>
    {
        private readonly int _minBatchCount;
        private readonly long _minBatchSize;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recoverySession">The recovery session for the batch</param>
        /// <param name="onBatchCompleted">The completion action of existing batches</param>
        public RecoveryBatchProcessorQueueLocalBackup(IRecoverySession recoverySession, Action<IRecoveryBatchProcessor> onBatchCompleted)
            : base(recoverySession, onBatchCompleted)
        {
            // Same floor of 50 as the cloud queue, applied to the same setting.
            _minBatchCount = Math.Max(50, ApplicationSettings.RecoveryProcessorBatchSize);
            _minBatchSize = 50.MB();
        }

        /// <inheritdoc />
        public override bool TryEnqueue(DataUnit dataUnit)
        {
            // if the data unit is not a local backup file recovery file
            // then it does not belong to this batch processor queue
            if (!(dataUnit is LocalBackup.LocalBackupRecoveryFile))
            {
                // Everything that is not a local backup copy belongs to the cloud queue.
                return false;
            }

            Enqueue(dataUnit);

            return true;
        }

        /// <inheritdoc />
        protected override LocalBackup.LocalBackupRecoveryBatchProcessor CreateNewBatchProcessor()
        {
            return new LocalBackup.LocalBackupRecoveryBatchProcessor(RecoverySession);
        }

        /// <inheritdoc />
        public override int MinBatchCount => _minBatchCount;

        /// <inheritdoc />
        public override int MaxBatchCount => Math.Max(MinBatchCount, 500);

        /// <inheritdoc />
        public override long MinBatchSize => _minBatchSize;

        /// <inheritdoc />
        public override int ThreadLimit => 3;
    }
}
