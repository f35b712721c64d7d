/*
 * Extends the core cloud uploader with a failover path for stuck uploads: FailOver pauses each
 * stuck upload task and parks it in a queue bounded at 20. A single background task drains that
 * queue one item at a time, resuming each upload and waiting for it in five-minute slices. Files
 * of packages that the background task cancels, or that come back as not properly uploaded, go
 * onto a shared concurrent queue of cancelled files. When the stuck queue is full, FailOver
 * cancels the task instead and hands its package back through the caller's queue.
 * WaitForPendingUploads closes the stuck queue, waits for the background task, resets both for the
 * next round, and then repackages and uploads the queued cancelled files.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALSAFEN.Plugins.Uploader.Core;
using Operations;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exstensions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Plugins.Uploader.EllaRix
{
    /// <summary>
    /// VALSAFEN EVSATO cloud implementation.
    /// </summary>
    public class EllaRix : CoreCloud
    {
        /// <summary>
        /// Background task draining _lowPriorityTasks; null until FailOver parks a package, created
        /// at most once under _uploadProcessorSync and cleared again by WaitForPendingUploads.
        /// </summary>
        private Task _stuckUploadProcessor;
        /// <summary>
        /// Filled by the background task with files whose package was cancelled or not properly
        /// uploaded; emptied by DequeueCancelledPackages.
        /// </summary>
        private readonly ConcurrentQueue<DataUnit> _cancelledFiles = new ConcurrentQueue<DataUnit>();
        /// <summary>
        /// Bounded to 20 items so TryAdd in FailOver fails at once instead of blocking; not
        /// readonly because WaitForPendingUploads swaps in a new collection after completing this
        /// one.
        /// </summary>
        private BlockingCollection<UploadPackageTaskData> _lowPriorityTasks = new BlockingCollection<UploadPackageTaskData>(20);
        private readonly object _uploadProcessorSync = new object();
        /// <summary>
        /// Read from configuration in minutes when the instance is built; a parked package whose
        /// WebFailsTime exceeds it gets cancelled.
        /// </summary>
        private readonly TimeSpan _webFailTimeoutForCancelStuckFile = TimeSpan.FromMinutes(Config.Instance.WebFailTimeoutForCancelStuckFileMin);
        /// <summary>
        /// 300000 ms is 5 minutes, the length of each wait on a parked upload before the web-fail
        /// limit is checked again.
        /// </summary>
        private readonly int _waitForPendingFileUploadedInterval = 300000;

        /// <summary>
        /// See <see cref="CoreCloud" />.
        /// </summary>
        public EllaRix(
            IBackupSession session,
            IMetaDataCloud metaDataCloud,
            ICloudPackageFactory cloudPackageFactory,
            ICloudPackageBuilder cloudPackageBuilder,
            ICancellation cancellation = null)
            : base(session, metaDataCloud, cancellation)
        {
            CloudPackageFactory = Guard.AgainstNull(cloudPackageFactory, nameof(cloudPackageFactory));
            PackageBuilder = Guard.AgainstNull(cloudPackageBuilder, nameof(cloudPackageBuilder));
        }

        /// <summary>
        /// See <see cref="CoreCloud" />.
        /// </summary>
        public override ICloudPackageBuilder PackageBuilder { get; }

        /// <summary>
        /// See <see cref="CoreCloud" />.
        /// </summary>
        public override ICloudPackageFactory CloudPackageFactory { get; }

        /// <summary>
        /// See <see cref="CoreCloud" />.
        /// </summary>
        public override void WaitForPendingUploads()
        {
            using (var op = this.Operation())
            {
                // Null when no package was parked since the last call, so only the cancelled files
                // are uploaded.
                if (_stuckUploadProcessor != null)
                {
                    // Stucks tasks already moved here. Stop uploading loop
                    _lowPriorityTasks.CompleteAdding();
                    try
                    {
                        using (OperationExt.Operation(this, "Waiting for stuckUploadProcessor"))
                        {
                            // Must finish before UploadCancelledPackages, because the processor
                            // keeps enqueuing files into _cancelledFiles until it ends.
                            _stuckUploadProcessor.Wait();
                        }
                    }
                    catch (AggregateException e)
                    {
                        op.Error(e);
                        // A cancelled processor, for example after the backup termination token
                        // fires, is logged and ends the method without uploading cancelled files;
                        // any other fault is rethrown after the finally block resets state.
                        if (!e.TryGetInnerException<TaskCanceledException>(out _))
                        {
                            throw;
                        }

                        return;
                    }
                    finally
                    {
                        // A fresh, bounded collection replaces the completed one, since a
                        // completed collection rejects further adds.
                        _lowPriorityTasks = new BlockingCollection<UploadPackageTaskData>(20);
                        _stuckUploadProcessor.Dispose();
                        // Clearing the field lets a later FailOver start a new processor through
                        // StartUploadStuckPacks.
                        _stuckUploadProcessor = null;
                    }
                }

                // Cancelled packages
                UploadCancelledPackages();
            }
        }

        private void UploadCancelledPackages()
        {
            using (OperationExt.Operation(this, _cancelledFiles.Count))
            {
                // ToArray drains the whole queue and builds every package before the first upload
                // starts.
                UploadPackages(
                    DequeueCancelledPackages().ToArray(), false);
            }
        }

        /// <summary>
        /// Lazy: each dequeued file goes into the package builder, and a package is yielded
        /// whenever NextPackage returns one; after the queue is empty, LastPackage returns whatever
        /// remains.
        /// </summary>
        private IEnumerable<ICloudPackage> DequeueCancelledPackages()
        {
            while (_cancelledFiles.TryDequeue(out var file))
            {
                PackageBuilder.Add(file);
                // On cancellation the iterator stops right after adding the file, so neither
                // NextPackage nor LastPackage is called for what the builder then holds.
                if (Cancellation.IsCanceled())
                {
                    yield break;
                }

                var package = PackageBuilder.NextPackage(CloudPackageFactory);
                if (package != null)
                {
                    yield return package;
                }
            }

            var lastPackage = PackageBuilder.LastPackage(CloudPackageFactory);
            if (lastPackage != null)
            {
                yield return lastPackage;
            }
        }

        /// <summary>
        /// Move stuck packages to additional queue for try upload later, replace them with other packages and cancel upload
        /// </summary>
        protected override void FailOver(
            bool failOverEnabled,
            List<UploadPackageTaskData> uploadTasks,
            Queue<ICloudPackage> notProperlyUploadPackages)
        {
            // Either the global setting or the caller's flag turns failover off; stuck tasks then
            // stay in uploadTasks untouched.
            if (ApplicationSettings.DisableCloudFailover || !failOverEnabled)
            {
                return;
            }

            var operation = Operation.Current;

            var itemsToDelete = new List<UploadPackageTaskData>();

            foreach (var uploadTask in uploadTasks)
            {
                if (uploadTask.Package.IsStuck)
                {
                    // Paused before the hand-off; ProcessStuckPacks resumes it with
                    // ContinueUpload.
                    uploadTask.PauseUpload();
                    // With 20 items already queued, TryAdd returns false without waiting, so for
                    // example a 21st stuck package takes the cancel branch.
                    if (_lowPriorityTasks.TryAdd(uploadTask))
                    {
                        operation.Info("Upload package stuck and moved to stuck queue");
                        StartUploadStuckPacks();
                    }
                    else
                    {
                        operation.Info("Upload package cancelled; there are {0} items int stuck queue.", _lowPriorityTasks.Count);
                        uploadTask.CancelSource.Cancel();
                        // Resumed after its cancel source is cancelled so the task is not left
                        // paused, and its package returns to the caller through
                        // notProperlyUploadPackages.
                        uploadTask.ContinueUpload();
                        notProperlyUploadPackages.Enqueue(uploadTask.Package);
                    }

                    itemsToDelete.Add(uploadTask);
                }
            }

            // Both branches drop the stuck task, so the caller no longer tracks it in uploadTasks.
            uploadTasks.RemoveAll(x => itemsToDelete.Contains(x));
        }

        private void StartUploadStuckPacks()
        {
            // The lock makes the null check and creation one step, so at most one processor exists
            // at a time.
            lock (_uploadProcessorSync)
            {
                if (_stuckUploadProcessor == null)
                {
                    var parentOp = Operation.Current;

                    _stuckUploadProcessor = Task.Factory.StartNew(() =>
                    {
                        // Carries the caller's current Operation into the new task, so the
                        // processor's operation nests under it.
                        Operation.Current = parentOp;
                        ProcessStuckPacks();
                    }, Session.BackupTerminationToken);
                }
            }
        }

        private void ProcessStuckPacks()
        {
            using (var op = this.Operation())
            {
                var counter = 0;
                // Timeout -1 blocks until an item arrives or the collection is completed and
                // empty; with CancellationToken.None only CompleteAdding ends the loop.
                while (_lowPriorityTasks.TryTake(item: out var item, millisecondsTimeout: -1, cancellationToken: System.Threading.CancellationToken.None))
                {
                    // counter++ gives this item's zero-based index, and Count is how many still
                    // wait behind it.
                    using (var uop = op.Operation("Waiting for upload completion {0}, item: {1} / {2}".F(item.Package.Size.ToSizeString(), counter++, _lowPriorityTasks.Count)))
                    {
                        item.ContinueUpload();

                        var i = 0;
                        do
                        {
                            uop.Debug("Iteration: {0}", i++);
                            // Returns early when the upload completes; if BackupTerminationToken
                            // is cancelled the wait throws, which ends the processor.
                            item.UploadTask.Wait(_waitForPendingFileUploadedInterval, Session.BackupTerminationToken);

                            if (item.UploadTask.IsCompleted)
                            {
                                uop.Debug("Upload is completed...");

                                // Result lists the packages reported as not properly uploaded;
                                // their files are queued for WaitForPendingUploads to upload
                                // again.
                                var notProperlyUploadPackages = item.UploadTask.Result;
                                AddCancelledFiles(notProperlyUploadPackages.SelectMany(p => p.Files).ToArray());
                                break;
                            }
                            else
                            {
                                uop.Debug("Upload is not completed...");
                            }

                            // Checked only after a wait that did not complete, so the limit is
                            // tested at most once per five-minute slice.
                            if (item.Package.WebFailsTime > _webFailTimeoutForCancelStuckFile)
                            {
                                uop.Info("Stuck package could not be processed and will be cancelled.");
                                item.CancelSource.Cancel();
                                break;
                            }
                        } while (true);

                        // True after the timeout cancel above or any other cancel of this source;
                        // then every file of the package is queued, not only the failed ones.
                        if (item.CancelSource.IsCancellationRequested)
                        {
                            AddCancelledFiles(item.Package.Files);
                        }

                        item.Dispose();
                    }
                }
            }
        }

        private void AddCancelledFiles(IEnumerable<DataUnit> units)
        {
            foreach (var file in units)
            {
                _cancelledFiles.Enqueue(file);
            }
        }
    }
}
