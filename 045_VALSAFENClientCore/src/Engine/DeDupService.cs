/*
 * Groups incoming file hashes into batches, asks the server to protect them by hash, and sends the
 * hashes the server cannot match to an upload queue, smallest files first. Start runs on the
 * calling thread as the producer. It buffers items and uses a one-shot timer to flush the buffer
 * into a single-slot request queue, while a long-running task drains that queue and calls
 * MakeRequests. A hash that is already queued for upload is parked as a duplicate instead of being
 * sent again. When a protected notification arrives for that hash, its parked entries are
 * protected by hash in turn, and results reach callers through FileEvents.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Web;

namespace VALSAFEN.Client.Core.Engine
{
    internal class DeDupService : IDeDupService, IFileEventListener, IFileErrorListener, IDisposable
    {
        private static readonly Operations.Logger.ILog Log = ((Operations.Logger.ILogManager)Context.I.LogManager).GetLog<DeDupService>();
        /// <summary>
        /// Slice size passed to Slice for both new batches and parked duplicates before each
        /// ProtectByHash call.
        /// </summary>
        private const int SliceSize = 100;

        private readonly IFileProtector fileProtector;
        /// <summary>
        /// Capacity 1: Add in EnqueueRequest blocks while an earlier batch is still waiting to be
        /// taken, so at most one batch sits between the timer and the request task.
        /// </summary>
        private readonly BlockingCollection<List<FileEntryHash>> awaitingRequests = new BlockingCollection<List<FileEntryHash>>(1);
        /// <summary>
        /// Entries held back because their hash is already queued for upload, keyed by hash string;
        /// guarded by locker4Duplicates together with uploadHashesSet.
        /// </summary>
        private readonly Dictionary<string, List<FileEntryHash>> duplicatesDict = new Dictionary<string, List<FileEntryHash>>();
        private readonly FileEvents fileEvents = new FileEvents();
        /// <summary>
        /// Guards incomingHashesBuffer and is also held for the whole of each MakeRequests call, so
        /// buffering in Start waits while a batch is being sent.
        /// </summary>
        private readonly object locker = new object();
        private readonly object locker4Duplicates = new object();
        private readonly BlockingCollection<FileEntryHash> protectByHashQueue;
        /// <summary>
        /// Bounded to 1000 entries; MakeRequests blocks adding to it until a consumer takes items
        /// or the token is cancelled.
        /// </summary>
        private readonly BlockingCollection<FileEntryHash> uploadHashesQueue = new BlockingCollection<FileEntryHash>(1000);
        /// <summary>
        /// Hashes already sent to the upload queue; a hash leaves this set only when OnProtected
        /// reports it.
        /// </summary>
        private readonly HashSet<string> uploadHashesSet = new HashSet<string>();
        /// <summary>
        /// Replaced rather than cleared on each flush, so the swapped-out list can be sent without
        /// holding the lock.
        /// </summary>
        private List<FileEntryHash> incomingHashesBuffer = new List<FileEntryHash>();

        private Timer triggerTimer;



        public DeDupService(BlockingCollection<FileEntryHash> protectByHashQueue, IFileProtector fileProtector)
        {
            this.protectByHashQueue = protectByHashQueue;
            this.fileProtector = fileProtector;
        }

        /// <summary>
        /// Builds a new flattened copy under the lock, so callers can enumerate it while the
        /// dictionary keeps changing.
        /// </summary>
        public List<FileEntryHash> Duplicates
        {
            get
            {
                List<FileEntryHash> value = new List<FileEntryHash>();
                lock (locker4Duplicates)
                {
                    foreach (List<FileEntryHash> item in duplicatesDict.Values)
                    {
                        value.AddRange(item);
                    }
                }

                return value;
            }
        }

        public IFileEvents FileEvents => fileEvents;
        public BlockingCollection<FileEntryHash> UploadHashesQueue => uploadHashesQueue;

        /// <summary>
        /// Blocks the calling thread until protectByHashQueue is completed and drained or the
        /// executor is cancelled.
        /// </summary>
        public void Start(WebExecutor executor)
        {
            Log.Debug("Running de-dup thread #{0}", Thread.CurrentThread.ManagedThreadId);
            if (triggerTimer != null)
            {
                DisposeTriggerTimer();
            }

            // Created disarmed; only the Change call below arms it, and each arming fires once.
            triggerTimer = new Timer(state => { EnqueueRequest(); }, null, Timeout.Infinite, Timeout.Infinite);

            TaskCreationOptions creationOptions = TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning;
            Task task = Task.Factory.StartNew(() => { MakeRequestRoutine(executor.Cancel); }, executor.Cancel, creationOptions, TaskScheduler.Current);
            try
            {
                // Returns false once the queue is completed and empty, which ends the loop
                // normally; a cancelled token ends it with OperationCanceledException, and the
                // finally block still runs.
                while (protectByHashQueue.TryTake(out FileEntryHash file, -1, executor.Cancel))
                {
                    // The item just taken is dropped, and both queues are closed to new work.
                    if (executor.IsCancellationRequested)
                    {
                        protectByHashQueue.CompleteAdding();
                        awaitingRequests.CompleteAdding();
                        return;
                    }

                    int bufferCount;
                    lock (locker)
                    {
                        incomingHashesBuffer.Add(file);
                        bufferCount = incomingHashesBuffer.Count;
                    }

                    // Each item below the threshold pushes the flush 500 ms later. At 500 or more
                    // the timer is left alone so a steady stream still flushes: the 499th item
                    // arms it, the 500th does not reset it, and the flush comes 500 ms after the
                    // 499th.
                    if (bufferCount < 500)
                    {
                        triggerTimer.Change(500, Timeout.Infinite);
                    }
                }
            }
            finally
            {
                // The timer is stopped first so no further flush is scheduled; the final flush is
                // then made directly.
                DisposeTriggerTimer();

                // On normal completion the rest of the buffer is sent; after cancellation it stays
                // unsent.
                if (!executor.IsCancellationRequested)
                {
                    EnqueueRequest();
                }

                // Lets the request task leave its loop once the last batch has been taken.
                awaitingRequests.CompleteAdding();

                Log.Debug("Waiting for last de-dup response from the server...");
                try
                {
                    // An AggregateException is swallowed only when cancellation was requested; any
                    // other fault of the task propagates out of Start.
                    task.Wait();
                }
                catch (AggregateException) when (executor.IsCancellationRequested) { }
                Log.Debug("Ok. Got it.");

                Log.Debug("Quit de-dup thread #{0}", Thread.CurrentThread.ManagedThreadId);
                // Completed last, so upload consumers stop only after every not-protected hash has
                // been added.
                uploadHashesQueue.CompleteAdding();
            }
        }

        private void DisposeTriggerTimer()
        {
            if (triggerTimer != null)
            {
                triggerTimer.Dispose();
                triggerTimer = null;
            }
        }

        /// <summary>
        /// Called by the timer callback and by the final flush in Start. The buffer is swapped
        /// under the lock, and an empty buffer produces no request.
        /// </summary>
        private void EnqueueRequest()
        {
            List<FileEntryHash> forceProtectHashesList;
            lock (locker)
            {
                forceProtectHashesList = incomingHashesBuffer;
                incomingHashesBuffer = new List<FileEntryHash>();
            }

            if (forceProtectHashesList.Count > 0)
            {
                try
                {
                    Log.Debug("Put new protect by hash request ({0})", forceProtectHashesList.Count);
                    // Add throws once CompleteAdding has been called. A batch flushed that late is
                    // reported as failed.
                    awaitingRequests.Add(forceProtectHashesList);
                }
                catch (InvalidOperationException ex)
                {
                    foreach (FileEntryHash item in forceProtectHashesList)
                    {
                        fileEvents.OnFailed(item.Entry.Path, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Moves duplicate entries out of targetList into duplicatesDict. With beforeProtectByHash
        /// true, an entry is a duplicate if its hash is already in the set, and the set is left
        /// unchanged. With false, each hash is added to the set and a failed Add marks a duplicate,
        /// so of two entries with hash B the first stays and the second is parked.
        /// </summary>
        private void FilterDuplications(List<FileEntryHash> targetList, bool beforeProtectByHash)
        {
            List<FileEntryHash> duplicates = new List<FileEntryHash>();

            lock (locker4Duplicates)
            {
                foreach (FileEntryHash item in targetList)
                {
                    string key = item.HashString;
                    if (beforeProtectByHash ? uploadHashesSet.Contains(key) : !uploadHashesSet.Add(key))
                    {
                        if (!duplicatesDict.TryGetValue(key, out List<FileEntryHash> itemsContainer))
                        {
                            itemsContainer = new List<FileEntryHash>();
                            duplicatesDict[key] = itemsContainer;
                        }

                        itemsContainer.Add(item);
                        duplicates.Add(item);
                    }
                }
            }

            // Removal waits until after the loop because changing targetList while enumerating it
            // would throw.
            foreach (FileEntryHash item in duplicates)
            {
                targetList.Remove(item);
            }
        }

        private void MakeRequestRoutine(CancellationToken cancel)
        {
            using (this.Operation("De-dup web requestor"))
            {
                System.CultureKeeper.ApplyCulture();
                //Thread is dying, if this variable is true and list is empty (an exception was thrown by awaitingRequests.Take())
                while (!awaitingRequests.IsCompleted)
                {
                    List<FileEntryHash> batch = null;
                    // Checked before each take, so a cancelled run stops without draining the
                    // remaining batches.
                    if (cancel.IsCancellationRequested)
                    {
                        return;
                    }

                    try
                    {
                        batch = awaitingRequests.Take();
                    }
                    catch (InvalidOperationException) { }

                    if (batch != null)
                    {
                        lock (locker)
                        {
                            MakeRequests(batch, cancel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the batch to the server in slices and routes each entry to unchanged, protected,
        /// parked or upload.
        /// </summary>
        private void MakeRequests(List<FileEntryHash> batch, CancellationToken cancel)
        {
            using (Operation op = this.Operation("DeDupService.MakeRequests"))
            {
                string guid = Guid.NewGuid().ToString();

                // A single-file batch is reported by its path and a larger one by a guid fixed for
                // this call, so every update refers to the same progress item.
                ProgressItem CreateProgressItem(long count, bool completed, bool cancelled)
                {
                    ProgressItem item;
                    if (batch.Count == 1)
                    {
                        item = new ProgressItemBySource(batch[0].Entry.Path);
                    }
                    else
                    {
                        item = new ProgressItemByIdentifier(guid, string.Format(Resources.UploaderService_PackOf0Files, batch.Count));
                    }

                    item.OperationName = Resources.DeDupService_Deduplication;
                    item.ProgressUnit = ProgressUnit.File;
                    item.IsCompleted = completed;
                    item.IsCancelled = cancelled;
                    item.Progress = new Percentage(count, batch.Count);
                    return item;
                }

                // Counts every entry of the slices seen so far, including parked duplicates; with
                // slices of 100, 100 and 50, progress reads 100/250, 200/250, then 250/250.
                long fileProgressCount = 0;
                try
                {
                    foreach (IEnumerable<FileEntryHash> items in batch.Slice(SliceSize))
                    {
                        if (cancel.IsCancellationRequested)
                        {
                            return;
                        }

                        List<FileEntryHash> itemsToProtect = new List<FileEntryHash>(items);
                        List<FileEntryHash> notProtected = new List<FileEntryHash>();
                        fileProgressCount += itemsToProtect.Count;
                        // Entries whose hash is already awaiting upload are parked instead of
                        // being sent to the server again.
                        FilterDuplications(itemsToProtect, true);

                        // A slice made only of duplicates sends nothing and reports no progress
                        // until the final report.
                        if (itemsToProtect.Any())
                        {
                            try
                            {
                                FileProtector.ProtectByHashResponse response = fileProtector.ProtectByHash(itemsToProtect);

                                foreach (IProtectRecord unchanged in response.ItemsUnchanged)
                                {
                                    fileEvents.OnUnchanged(unchanged);
                                }

                                foreach (IProtectRecord protectRecord in response.ItemsProtected)
                                {
                                    fileEvents.OnProtected(protectRecord);
                                }

                                notProtected.AddRange(response.ItemsNotProtected);
                                op.Info("Protect by hash completed.", Array.Empty<object>());
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // A failure during cancellation surfaces as
                                // OperationCanceledException; any other failure treats the whole
                                // slice as not protected, so it goes on to upload.
                                cancel.ThrowIfCancellationRequested();
                                op.Error(ex, "Protect by hash failed to complete.");
                                notProtected.AddRange(itemsToProtect);
                            }

                            fileEvents.OnProgress(CreateProgressItem(fileProgressCount, false, false));

                            // This second pass registers the hashes now headed for upload and
                            // parks repeats, including repeats within this same slice.
                            FilterDuplications(notProtected, false);
                            if (notProtected.Count > 0)
                            {
                                notProtected.Sort((f1, f2) => f1.Entry.Length.CompareTo(f2.Entry.Length));
                                for (int i = 0; i < notProtected.Count; i++)
                                {
                                    // Blocks while the upload queue is full and throws
                                    // OperationCanceledException if the token is cancelled.
                                    uploadHashesQueue.TryAdd(notProtected[i], -1, cancel);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on success, error or cancel so the progress item is always closed,
                    // marked cancelled when the token is set.
                    fileEvents.OnProgress(CreateProgressItem(fileProgressCount, true, cancel.IsCancellationRequested));
                }
            }
        }

        /// <summary>
        /// Once a hash is protected, its parked entries can be protected by hash too. The hash also
        /// leaves uploadHashesSet, so a later entry with that hash is sent to the server instead of
        /// being parked.
        /// </summary>
        void IFileEventListener.OnProtected(IProtectRecord record)
        {
            if (record.Hash == null)
            {
                throw new Exception("Protected record Hash cannot be Null");
            }

            string key = record.Hash;
            List<FileEntryHash> container;
            lock (locker4Duplicates)
            {
                uploadHashesSet.Remove(key);
                if (duplicatesDict.TryGetValue(key, out container))
                {
                    duplicatesDict.Remove(key);
                }
            }

            // The detached list is processed outside the lock.
            if (container != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("Protect [{0}] duplicates by hash={1}", container.Count, key);
                }

                foreach (IEnumerable<FileEntryHash> items in container.Slice(SliceSize))
                {
                    try
                    {
                        FileProtector.ProtectByHashResponse response = fileProtector.ProtectByHash(items);

                        foreach (IProtectRecord unchanged in response.ItemsUnchanged)
                        {
                            fileEvents.OnUnchanged(unchanged);
                        }

                        foreach (IProtectRecord protectRecord in response.ItemsProtected)
                        {
                            fileEvents.OnProtected(protectRecord);
                        }

                        // Parked entries that the server still cannot match are reported as failed
                        // and are not queued for upload.
                        foreach (FileEntryHash itemNotProtected in response.ItemsNotProtected)
                        {
                            fileEvents.OnFailed(itemNotProtected.Entry.Path, new DuplicateProtectionFailedException(itemNotProtected));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error fails every entry of this slice, and the remaining slices are
                        // still attempted.
                        Log.Warn("Protect by hash for duplicates failed to complete.", ex);
                        foreach (FileEntryHash item in items)
                        {
                            fileEvents.OnFailed(item.Entry.Path, new DuplicateProtectionFailedException(item));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the protected notification drives work here; the other listener callbacks do
        /// nothing.
        /// </summary>
        void IFileErrorListener.OnFailed(string path, Exception exception)
        {
        }

        void IFileEventListener.OnSkipped(string path)
        {
        }

        void IFileEventListener.OnUnchanged(IProtectRecord record)
        {
        }

        void IFileEventListener.OnProgress(IProgressItem item)
        {
        }

        void IFileEventListener.OnHashCalculated(IProtectRecord record)
        {
        }

        /// <summary>
        /// Clears the hash state and disposes both blocking collections; Start's finally block
        /// handles the trigger timer.
        /// </summary>
        public void Dispose()
        {
            duplicatesDict.Clear();
            awaitingRequests.Dispose();
            uploadHashesQueue.Dispose();
            uploadHashesSet.Clear();
            incomingHashesBuffer.Clear();
        }
    }
}
