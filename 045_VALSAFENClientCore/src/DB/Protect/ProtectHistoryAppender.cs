/*
 * Collects protect-history records in memory and writes them to an IProtectHistory in batches. A
 * new record for a path replaces any earlier record for that path. When the buffer grows past
 * ForceSaveQuantity, the batch is written at once; otherwise a one-shot timer is re-armed to write
 * it SaveDelayMilliseconds after the latest append. Every buffer access runs under locker, which
 * is re-entrant, so SaveBuffer can be called from code that already holds it. Flush is the closing
 * step: it stops the timer from being armed again, disposes it and writes what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using VALSAFEN.Client.Core.Engine.Events;
using Operations;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;


namespace VALSAFEN.Client.Core.DB.Protect
{
    public class ProtectHistoryAppender : IFileEventListener, IFileErrorListener
    {
        /// <summary>
        /// The check uses &gt;, so the size-triggered save fires on the 501st distinct path.
        /// </summary>
        private const int ForceSaveQuantity = 500;
        private const int SaveDelayMilliseconds = 60000;
        private readonly CancellationToken cancel;

        [NotNull]
        private readonly IProtectHistory protectHistory;


        [NotNull]
        private readonly Dictionary<string, IProtectHistoryRecord> buffer = new Dictionary<string, IProtectHistoryRecord>();

        [NotNull]
        private readonly object locker = new object();

        [NotNull]
        private readonly Timer saveTimer;

        private bool flushed;


        public ProtectHistoryAppender([NotNull] IProtectHistory protectHistory, CancellationToken cancel)
        {
            if (protectHistory == null)
            {
                throw new ArgumentNullException("protectHistory");
            }

            this.protectHistory = protectHistory;
            this.cancel = cancel;
            // The timer is created unarmed; StartTimer sets its due time.
            this.saveTimer = new Timer(this.SaveBufferByTimer, null, Timeout.Infinite, Timeout.Infinite);

            // Cancellation disposes the timer, so no further timed save is scheduled and any
            // remaining records wait for Flush.
            cancel.Register(
                () => this.saveTimer.Dispose());
        }


        public void Flush()
        {
            lock (this.locker)
            {
                // This is set first so that StartTimer, which checks it under the same lock, does
                // not re-arm a timer that is about to be disposed.
                this.flushed = true;
                if (!this.cancel.IsCancellationRequested)
                {
                    // This is skipped after cancellation because the registered callback has
                    // already disposed the timer by then; an exception from Write below reaches
                    // the caller of Flush.
                    this.saveTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                this.saveTimer.Dispose();

                if (this.buffer.Count > 0)
                {
                    this.SaveBuffer();
                }
            }
        }

        public void OnHashCalculated(IProtectHistoryRecord record)
        {
            this.Append(record);
        }
        void IFileErrorListener.OnFailed(string path, Exception exception)
        {
        }

        void IFileEventListener.OnProgress(Engine.IProgressItem item)
        {
        }

        void IFileEventListener.OnProtected(IProtectHistoryRecord record)
        {
            this.Append(record);
        }

        void IFileEventListener.OnSkipped(string path)
        {
        }

        void IFileEventListener.OnUnchanged(IProtectHistoryRecord record)
        {
            this.Append(record);
        }


        private void Append([NotNull] IProtectHistoryRecord record)
        {
            // This throws OperationCanceledException, so nothing is buffered once cancellation has
            // been requested.
            this.cancel.ThrowIfCancellationRequested();

            lock (this.locker)
            {
                // Indexer assignment keeps only the latest record per path, so Count is the number
                // of distinct paths.
                this.buffer[record.Path] = record;

                if (this.buffer.Count > ForceSaveQuantity)
                {
                    using (var operation = this.Operation("ProtectHistoryAppender: Saving buffer by Quanity"))
                    {
                        try
                        {
                            this.SaveBuffer();
                        }
                        catch (Exception exception)
                        {
                            // A failed write is logged, not rethrown; its records stay in the
                            // buffer for the next save.
                            operation.LogError(exception, "Exception occured");
                        }
                    }
                }
                else
                {
                    // Each call pushes the due time back, so steady appends below the threshold
                    // delay the timed save until 60 s after the last one.
                    this.StartTimer();
                }
            }
        }
        private void SaveBuffer()
        {
            lock (this.locker)
            {
                // The buffer is cleared only after Write succeeds, so failed records are kept.
                var records = this.buffer.Values.ToArray();
                this.protectHistory.Write(records);
                this.buffer.Clear();
            }
        }

        /// <summary>
        /// This runs on a thread-pool thread; errors are logged and swallowed so the timer callback
        /// does not throw.
        /// </summary>
        private void SaveBufferByTimer(object obj)
        {
            lock (this.locker)
            {
                using (var operation = this.Operation("ProtectHistoryAppender: Saving buffer by Timer"))
                {
                    try
                    {
                        this.SaveBuffer();
                    }
                    catch (Exception exception)
                    {
                        operation.LogError(exception, "Exception occured");
                    }
                }
            }
        }

        private void StartTimer()
        {
            if (!this.flushed)
            {
                lock (this.locker)
                {
                    // The flag is checked again under the lock because Flush may set it between
                    // the first check and acquiring the lock.
                    if (!this.flushed)
                    {
                        this.saveTimer.Change(SaveDelayMilliseconds, Timeout.Infinite);
                    }
                }
            }
        }
    }
}
