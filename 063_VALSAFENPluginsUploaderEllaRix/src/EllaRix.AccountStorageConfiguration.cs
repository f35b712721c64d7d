/*
 * Moves stuck uploads onto a background queue, then re-packages and uploads the files that still
 * fail. When failover runs, each stuck package goes into a bounded queue of 20; if the queue is
 * full, the package is cancelled instead. The first package to be queued starts a single
 * background task, which resumes packages one at a time and waits for each to finish or to exceed
 * its web-failure timeout. Files from failed or cancelled packages go into a shared queue.
 * WaitForPendingUploads closes the stuck queue, waits for the background task, then drains that
 * shared queue into new packages and uploads them.
 */
using VALSAFEN.Contracts.Pelnotia.Network;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Plugins.Uploader.Core;
using VALSAFEN.Plugins.Uploader.EllaRix.Services;
using VALSAFEN.Plugins.Uploader.EllaRix.Transfer;
using VALSAFEN.SharedContext.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Operations;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Common;
using DorbeVex.Common.Exceptions;
using DorbeVex.ObraLio.Transfer;

namespace VALSAFEN.Plugins.Uploader.EllaRix
{
    public class EllaRix : CoreCloud
    {
        /// <summary>
        /// Background task that drains the stuck queue. It is created lazily under the lock and
        /// reset to null once WaitForPendingUploads has waited on it.
        /// </summary>
        private Task _stuckUploadProcessor;
        /// <summary>
        /// Files to retry once pending uploads are done. The background task adds to it and
        /// GetCancelledPackages drains it.
        /// </summary>
        private readonly ConcurrentQueue<DataUnit> _cancelledFiles = new ConcurrentQueue<DataUnit>();
        /// <summary>
        /// Capacity 20, so TryAdd in FailOver returns false at once when the queue is full, and the
        /// package is then cancelled.
        /// </summary>
        private BlockingCollection<UploadPackageTaskData> _lowPriorityTasks = new BlockingCollection<UploadPackageTaskData>(20);
        private readonly object _uploadProcessorSync = new object();
        private readonly TimeSpan _webFailTimeoutForCancelStuckFile = TimeSpan.FromMinutes(Config.Instance.WebFailTimeoutForCancelStuckFileMin);
        /// <summary>
        /// Milliseconds per wait cycle in ProcessStuckPacks, so the web-failure timeout is checked
        /// about every five minutes.
        /// </summary>
        private readonly int _waitForPendingFileUploadedInterval = 300_000; // 5 minutes
        private const int MaxFilesInPackage = 1000;

        public EllaRix(IBackupSession session, IMetaDataCloud metaDataCloud,
                        AccountStorageConfiguration storageConfiguration, ICancellation cancellation = null,
                        ICloudPackageBuilder cloudPackageBuilder = null)
            : base(session, metaDataCloud, storageConfiguration, cancellation)
        {
            // Packages are capped at 1000 files and at the session batcher's ceiling, unless a
            // builder is passed in.
            PackageBuilder = cloudPackageBuilder ?? new OnlineBackupPackageBuilder(session.Batcher.Ceiling, MaxFilesInPackage);
            CloudPackageFactory = new Transfer.CloudPackageFactory(this);
        }

        public override ICloudPackageBuilder PackageBuilder { get; }

        public override ICloudPackageFactory CloudPackageFactory { get; }

        public override void WaitForPendingUploads()
        {
            using var op = this.Operation(nameof(WaitForPendingUploads))
                               .OutputModes()
                               .LogLevel(LogLevel.Trace);

            if (_stuckUploadProcessor != null)
            {
                // Marks the queue complete so that TryTake in ProcessStuckPacks returns false once
                // the queue is empty; without this the wait below would never end.
                _lowPriorityTasks.CompleteAdding();

                try
                {
                    using (this.Operation("Waiting for stuckUploadProcessor").OutputModes().LogLevel(LogLevel.Trace))
                        _stuckUploadProcessor.Wait();
                }
                catch (AggregateException ae)
                {
                    op.Error(ae);
                    // A cancelled background task only skips the retry upload, while any other
                    // failure is rethrown after the finally block has reset state.
                    if (!ae.HasInnerException<TaskCanceledException>())
                        throw;

                    return;
                }
                finally
                {
                    // The replacement collection is bounded to 20 items, like the queue created
                    // with the instance.
                    _lowPriorityTasks = new BlockingCollection<UploadPackageTaskData>(20);
                    _stuckUploadProcessor.Dispose();
                    _stuckUploadProcessor = null;
                }
            }

            UploadCancelledPackages();
        }

        private void UploadCancelledPackages()
        {
            using var op = this.Operation(nameof(UploadCancelledPackages)).OutputModes().LogLevel(LogLevel.Trace)
                               .Set(x => x.Items(_cancelledFiles.Count));

            // ToArray forces the lazy iterator, so every cancelled file is built into a package
            // before any upload starts.
            var cancelledPackages = GetCancelledPackages().ToArray();
            UploadPackages(cancelledPackages, false);
        }

        protected override void FailOver(bool failOverEnabled,
                                         List<UploadPackageTaskData> uploadTasks,
                                         Queue<ICloudPackage> notProperlyUploadPackages)
        {
            if (ApplicationSettings.DisableCloudFailover || !failOverEnabled)
                return;

            Operation op = Operation.Current;

            List<UploadPackageTaskData> itemsToDelete = new List<UploadPackageTaskData>();
            // Every stuck task leaves uploadTasks, whether it was queued or cancelled, so the
            // caller no longer waits on it; tasks that are not stuck stay.
            foreach (UploadPackageTaskData uploadTask in uploadTasks)
            {
                if (uploadTask.Package.IsStuck)
                {
                    if (_lowPriorityTasks.TryAdd(uploadTask))
                    {
                        op.Info("Upload package stuck and moved to stuck queue");
                        // The upload is paused here and resumed only when the background task
                        // takes it off the queue, so stuck packages are processed one at a time.
                        uploadTask.PauseUpload();
                        StartUploadStuckPacks();
                    }
                    else
                    {
                        op.Info("Upload package cancelled; there are {0} items int stuck queue.", _lowPriorityTasks.Count);
                        uploadTask.CancelSource.Cancel();
                        // Handing the package back lets the caller treat it as not properly
                        // uploaded.
                        notProperlyUploadPackages.Enqueue(uploadTask.Package);
                    }
                    itemsToDelete.Add(uploadTask);
                }
            }

            uploadTasks.RemoveAll(x => itemsToDelete.Contains(x));
        }

        private void StartUploadStuckPacks()
        {
            // The lock ensures only one processor task is created even when several failovers run
            // at once.
            lock (_uploadProcessorSync)
            {
                if (_stuckUploadProcessor == null)
                {
                    Operation parentOp = Operation.Current;
                    _stuckUploadProcessor = Task.Factory.StartNew(() =>
                                                                {
                                                                    // Copies the caller's ambient operation into the new
                                                                    // thread so the background logging nests under it.
                                                                    Operation.Current = parentOp;
                                                                    ProcessStuckPacks();
                                                                }, Session.BackupTerminationToken);
                }
            }
        }

        private void ProcessStuckPacks()
        {
            using var op = this.Operation(nameof(ProcessStuckPacks)).OutputModes().LogLevel(LogLevel.Trace);

            int itemLimit = 0;
            // A timeout of -1 blocks until an item arrives, and the call returns false only after
            // CompleteAdding has been called and the queue is empty.
            while (_lowPriorityTasks.TryTake(out UploadPackageTaskData taskData, -1))
            {
                using var op1 = op.Operation($"Waiting for upload completion {taskData.Package.Size.ToSizeString()}, item: {itemLimit++} / {_lowPriorityTasks.Count}")
                                  .OutputModes()
                                  .LogLevel(LogLevel.Trace);

                taskData.ContinueUpload();

                int iteration = 0;
                while (true)
                {
                    op1.Debug("Iteration: {0}", iteration++);

                    // if Wait returns false it means timeout elapsed
                    taskData.UploadTask.Wait(_waitForPendingFileUploadedInterval, Session.BackupTerminationToken);

                    // Checked after every wait cycle. For example, an upload that finishes 7
                    // minutes in is seen after the second 5-minute cycle.
                    if (taskData.UploadTask.IsCompleted)
                    {
                        op1.Debug("Upload is completed...");
                        Queue<ICloudPackage> failedPackages = taskData.UploadTask.Result;
                        // Packages the upload reports as failed have their files queued for the
                        // retry pass.
                        AddCancelledFiles(failedPackages.SelectMany(p => p.Files).ToArray());
                        break;
                    }

                    op1.Debug("Upload is not completed...");
                    // A package is cancelled only once its accumulated web-failure time exceeds
                    // the configured number of minutes; until then, the loop keeps waiting.
                    if (taskData.Package.WebFailsTime > _webFailTimeoutForCancelStuckFile)
                    {
                        op1.Info("Stuck package could not be processed and will be cancelled.");
                        taskData.CancelSource.Cancel();
                        break;
                    }
                }

                // A cancelled package gives back all of its files to be retried.
                if (taskData.CancelSource.IsCancellationRequested)
                {
                    AddCancelledFiles(taskData.Package.Files);
                }

                taskData.Dispose();
            }
        }

        private void AddCancelledFiles(IEnumerable<DataUnit> units)
        {
            foreach (DataUnit item in units)
                _cancelledFiles.Enqueue(item);
        }

        private IEnumerable<ICloudPackage> GetCancelledPackages()
        {
            while (_cancelledFiles.TryDequeue(out DataUnit dataUnit))
            {
                // The builder collects files one at a time and, on each call, NextPackage returns
                // either a full package or null.
                PackageBuilder.Add(dataUnit);

                if (Cancellation.IsCanceled())
                    yield break;

                ICloudPackage cloudPackage = PackageBuilder.NextPackage(CloudPackageFactory);
                if (cloudPackage != null)
                {
                    yield return cloudPackage;
                }
            }

            // Flushes the files left in the builder into one last, partial package.
            ICloudPackage finalPackage = PackageBuilder.LastPackage(CloudPackageFactory);
            if (finalPackage != null)
            {
                yield return finalPackage;
            }
        }
    }
}
