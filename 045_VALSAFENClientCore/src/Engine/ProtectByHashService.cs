/*
 * Deduplicates files by content hash before upload. Start drains the incoming queue into a buffer,
 * and a debounce timer hands the buffer as one batch to a worker task. The worker asks the file
 * protector to protect each 100-item slice by hash and sends the files it could not protect to
 * UploadHashesQueue. Hashes already waiting for upload are recorded in a shared set. Later files
 * with such a hash are parked in a dictionary and protected by hash from OnProtected once that
 * hash's record reports protected.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.Client.Core.Threading;
using VALSAFEN.Client.Core.Web;

namespace VALSAFEN.Client.Core.Engine
{
    internal class ProtectByHashService : IFileEventListener, IFileErrorListener
    {
        /// <summary>
        /// Maximum number of items sent in one ProtectByHash call, both for batches and for parked
        /// duplicates.
        /// </summary>
        private const int sliceSize = 100;

        private readonly IFileProtector fileProtector;
        /// <summary>
        /// Source of incoming hashes; Start consumes it until Dequeue returns false.
        /// </summary>
        private readonly BlockingQueue<FileEntryHash> protectByHashQueue;
        /// <summary>
        /// Files parked because an identical hash was already queued for upload, keyed by hash
        /// string; guarded by locker4duplicates together with uploadHashesSet.
        /// </summary>
        private readonly Dictionary<string, List<FileEntryHash>> duplicatesDict = new Dictionary<string, List<FileEntryHash>>();

        private readonly FileEvents fileEvents = new FileEvents();
        /// <summary>
        /// Guards incomingHashesBuffer, and is also held for the whole of each MakeRequests call,
        /// so buffering waits while a batch is being checked.
        /// </summary>
        private readonly object locker = new object();
        private readonly object locker4duplicates = new object();
        private Timer triggerTimer;
        /// <summary>
        /// Replaced with a fresh list on every flush rather than cleared, so the flushed list can
        /// be handed on without copying.
        /// </summary>
        private List<FileEntryHash> incomingHashesBuffer = new List<FileEntryHash>();

        /// <summary>
        /// Bounded to one waiting batch, so a flush blocks in Add while the worker already has a
        /// batch queued and has not taken it.
        /// </summary>
        private readonly BlockingCollection<List<FileEntryHash>> awaitingRequests = new BlockingCollection<List<FileEntryHash>>(1);

        private readonly BlockingQueue<FileEntryHash> uploadHashesQueue = new BlockingQueue<FileEntryHash>(1000);
        /// <summary>
        /// Hashes currently queued for upload; an entry is added when its first file goes to the
        /// upload queue and removed in OnProtected.
        /// </summary>
        private readonly HashSet<string> uploadHashesSet = new HashSet<string>();

        public ProtectByHashService(BlockingQueue<FileEntryHash> protectByHashQueue, IFileProtector fileProtector)
        {
            this.protectByHashQueue = protectByHashQueue;
            this.fileProtector = fileProtector;
        }

        /// <summary>
        /// Releases the hash from the pending-upload set and takes its parked duplicates under the
        /// lock, then protects them by hash outside the lock in slices of 100. If a slice call
        /// throws, every file in that slice is reported failed with
        /// DuplicateProtectionFailedException. Example: 250 parked duplicates give slices of 100,
        /// 100 and 50.
        /// </summary>
        void IFileEventListener.OnProtected(VALSAFEN.Client.Core.DB.Protect.IProtectHistoryRecord record)
        {
            List<FileEntryHash> duplicates;
            var hash = record.Hash;

            lock (locker4duplicates)
            {
                uploadHashesSet.Remove(hash);
                if (duplicatesDict.TryGetValue(hash, out duplicates))
                {
                    duplicatesDict.Remove(hash);
                }
            }
            if (duplicates == null) return;

            if (log.IsDebugEnabled)
                log.Debug("Protect [{0}] duplicates by hash={1}", duplicates.Count, hash);

            foreach (var slice in ListHelper.Slice(duplicates, sliceSize))
            {
                try
                {
                    var response = fileProtector.ProtectByHash(slice);
                    foreach (var r in response.ItemsUnchanged)
                    {
                        fileEvents.OnUnchanged(r);
                    }
                    foreach (var r in response.ItemsProtected)
                    {
                        fileEvents.OnProtected(r);
                    }
                    foreach (var f in response.ItemsNotProtected)
                    {
                        fileEvents.OnFailed(f.Entry.Path, new DuplicateProtectionFailedException(f));
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Protect by hash for duplicates failed to complete.", ex);

                    foreach (var f in slice)
                    {
                        fileEvents.OnFailed(f.Entry.Path, new DuplicateProtectionFailedException(f));
                    }
                }
            }
        }

        void IFileErrorListener.OnFailed(string path, Exception exception)
        {
        }

        void IFileEventListener.OnSkipped(string path)
        {
        }

        void IFileEventListener.OnUnchanged(VALSAFEN.Client.Core.DB.Protect.IProtectHistoryRecord record)
        {
        }

        void IFileEventListener.OnProgress(IProgressItem item)
        {
        }

        /// <summary>
        /// Blocking loop meant to run on its own thread. Each hash resets a one-shot 500 ms timer,
        /// so a batch is flushed only after a quiet half second. Once the buffer holds 500 or more,
        /// new arrivals stop postponing the pending timer. On exit, the remaining buffer is flushed
        /// unless cancelled. Adding is then completed so the worker can finish. Start waits for the
        /// worker before quitting UploadHashesQueue, so no upload item is enqueued after the quit.
        /// </summary>
        public void Start(CancellationToken cancel)
        {
            Thread.CurrentThread.Name = "ProtectByHash";
            log.Debug(String.Format("Running [{0}] thread", Thread.CurrentThread.Name));

            // Disposes a timer left from an earlier Start before creating a new one.
            if (triggerTimer != null)
            {
                DisposeTriggerTimer();
            }
            // Created disarmed; it is armed only by Change inside the loop.
            triggerTimer = new Timer(state =>
            {
                EnqueueRequest();
            }, null, Timeout.Infinite, Timeout.Infinite);

            var consumeOptions = TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning;
            var startRequestsTask =
                Task.Factory.StartNew(() =>
                {
                    MakeRequestRoutine(cancel);
                }, cancel, consumeOptions, TaskScheduler.Current);

            FileEntryHash fileEntryHash;
            bool immediately;
            while (protectByHashQueue.Dequeue(out fileEntryHash))
            {
                if (cancel.IsCancellationRequested)
                {
                    // Stops the source queue and closes the batch channel so the worker loop can
                    // end.
                    protectByHashQueue.Quit();
                    awaitingRequests.CompleteAdding();
                    break;
                }

                lock (locker)
                {
                    incomingHashesBuffer.Add(fileEntryHash);
                    immediately = incomingHashesBuffer.Count >= 500;
                }

                if (!immediately) triggerTimer.Change(500, Timeout.Infinite);
            }
            DisposeTriggerTimer();
            if (!cancel.IsCancellationRequested)
                EnqueueRequest();

            awaitingRequests.CompleteAdding();

            startRequestsTask.Wait();

            uploadHashesQueue.Quit();

            log.Debug(String.Format("Quit [{0}] thread", Thread.CurrentThread.Name));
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
        /// Swaps the buffer under the lock and queues the old list as one batch. If adding was
        /// already completed, each file in the batch is reported failed with that exception instead
        /// of being dropped silently.
        /// </summary>
        private void EnqueueRequest()
        {
            List<FileEntryHash> hashes;
            lock (locker)
            {
                hashes = incomingHashesBuffer;
                incomingHashesBuffer = new List<FileEntryHash>();
            }

            if (hashes.Count > 0)
            {
                try
                {
                    log.Debug("Put new protect by hash request ({0})", hashes.Count);

                    awaitingRequests.Add(hashes);
                }
                catch (InvalidOperationException ex) //adding completed
                {
                    foreach (var f in hashes)
                    {
                        fileEvents.OnFailed(f.Entry.Path, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Worker loop. Take throws InvalidOperationException when the channel completes while
        /// waiting; batch then stays null and the IsCompleted check ends the loop.
        /// </summary>
        private void MakeRequestRoutine(CancellationToken cancel)
        {
            Thread.CurrentThread.Name = "ProtectByHashExec";
            log.Debug(String.Format("Running [{0}] thread", Thread.CurrentThread.Name));
            while (!awaitingRequests.IsCompleted)
            {
                List<FileEntryHash> batch = null;
                if (cancel.IsCancellationRequested) break;
                try
                {
                    batch = awaitingRequests.Take();
                }
                catch (InvalidOperationException) //adding completed
                {
                }

                if (batch != null)
                    lock (locker)
                    {
                        MakeRequests(batch, cancel);
                    }
            }
            log.Debug(String.Format("Quit [{0}] thread", Thread.CurrentThread.Name));
        }

        /// <summary>
        /// For each slice of 100, the hash count is added to count before duplicates are removed,
        /// so progress counts every input file. Unchanged and protected results are raised as
        /// events. Not-protected files, or the whole slice if the call throws, are filtered again
        /// and enqueued for upload in ascending size. A final progress item, marked completed and
        /// possibly cancelled, is always raised.
        /// </summary>
        private void MakeRequests(List<FileEntryHash> batch, CancellationToken cancel)
        {
            var protectOpGroupId = Guid.NewGuid().ToString();

            Func<long, bool, bool, ProgressItem> progressItemFactory = (count, completed, cancelled) =>
            {
                ProgressItem progItem = null;
                // A single-file batch reports progress by its path; larger batches share one
                // generated group id.
                if (batch.Count == 1)
                {
                    progItem = new ProgressItemBySource { SourcePath = batch[0].Entry.Path };
                }
                else
                {
                    progItem = new ProgressItemByIdentifier(protectOpGroupId)
                    {
                        SourcePath = String.Format("Dedupe {0} files", batch.Count)
                    };
                }

                progItem.OperationName = "Deduplication";
                progItem.ProgressUnit = ProgressUnit.File;
                progItem.IsCompleted = completed;
                progItem.IsCancelled = cancelled;
                progItem.Progress = new Percentage(count, batch.Count);

                return progItem;
            };

            long count = 0;

            try
            {
                foreach (var fileEntryHashes in ListHelper.Slice(batch, sliceSize))
                {
                    if (cancel.IsCancellationRequested) break;

                    var xFiles = new List<FileEntryHash>(fileEntryHashes);
                    var shouldBeUpload = new List<FileEntryHash>();
                    count += xFiles.Count;

                    // Removes files whose hash is already pending upload, parking them so they are
                    // protected once that upload completes.
                    FilterDuplications(xFiles, true);

                    try
                    {
                        var response = fileProtector.ProtectByHash(xFiles);
                        foreach (var fileHash in response.ItemsUnchanged)
                        {
                            fileEvents.OnUnchanged(fileHash);
                        }
                        foreach (var fileHash in response.ItemsProtected)
                        {
                            fileEvents.OnProtected(fileHash);
                        }

                        shouldBeUpload.AddRange(response.ItemsNotProtected);
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, "Protect by hash failed to complete.");

                        shouldBeUpload.AddRange(xFiles);
                    }

                    //notify progress event after check requests batch (100 files)
                    fileEvents.OnProgress(progressItemFactory(count, false, false));

                    // Registers each remaining hash. Example: two files with hash A in one slice
                    // both come back not protected; the first adds A to the set and is uploaded,
                    // the second finds A present and is parked.
                    FilterDuplications(shouldBeUpload, false);

                    if (shouldBeUpload.Count > 0)
                    {
                        shouldBeUpload.Sort((f1, f2) => f1.Entry.Length.CompareTo(f2.Entry.Length));

                        for (var i = 0; i < shouldBeUpload.Count; i++)
                            uploadHashesQueue.Enqueue(shouldBeUpload[i]);
                    }
                }
            }
            finally
            {
                //notify about the end: completion or cancellation
                fileEvents.OnProgress(progressItemFactory(count, true, cancel.IsCancellationRequested));
            }
        }

        /// <summary>
        /// When beforeProtectByHash is true, this only checks the pending set. When false, it adds
        /// to the set, so the first file per hash is kept and later ones are parked. Parked files
        /// are removed from targetList after the lock is released.
        /// </summary>
        private void FilterDuplications(List<FileEntryHash> targetList, bool beforeProtectByHash)
        {
            var duplications = new List<FileEntryHash>();

            lock (locker4duplicates)
            {
                foreach (var f in targetList)
                {
                    var hash = f.HashString;
                    var isDuplicate = beforeProtectByHash ? uploadHashesSet.Contains(hash) : !uploadHashesSet.Add(hash);

                    if (isDuplicate)
                    {
                        List<FileEntryHash> duplicates;
                        if (!duplicatesDict.TryGetValue(hash, out duplicates))
                        {
                            duplicates = new List<FileEntryHash>();
                            duplicatesDict[hash] = duplicates;
                        }
                        duplicates.Add(f);

                        duplications.Add(f);
                    }
                }
            }

            foreach (var d in duplications)
            {
                targetList.Remove(d);
            }
        }

        public BlockingQueue<FileEntryHash> UploadHashesQueue { get { return uploadHashesQueue; } }

        public IFileEvents FileEvents { get { return fileEvents; } }

        /// <summary>
        /// Returns a new flattened copy of all parked files, taken under the lock.
        /// </summary>
        public List<FileEntryHash> Duplicates
        {
            get
            {
                var ret = new List<FileEntryHash>();
                lock (locker4duplicates)
                {
                    foreach (var dlst in duplicatesDict.Values)
                    {
                        ret.AddRange(dlst);
                    }
                }
                return ret;
            }
        }

        private static readonly ILog log = LogManager.GetLog<ProtectByHashService>();
    }
}
