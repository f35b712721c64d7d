/*
 * Tallies one backup run's file counts and byte totals from the file events it receives through
 * its listener interfaces, and reports them through IBackupStatistics. Failures are grouped by
 * their exception message with the file path removed, so the same error on many files shares one
 * entry. Large uploads still in progress add their partial byte counts to a per-path dictionary
 * until the protected or completed event for that path arrives. Cancellation comes from the token
 * given to the constructor. SetCompleted records the final error and end time, and Summary then
 * reports cancellation ahead of failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Operations.Logger;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    public class BackupStatistics : IFileEventListener, IFileErrorListener, IBackupStatistics
    {
        /// <summary>
        /// Read by IsCanceled, and by OnFailed to ignore failures once cancellation is requested.
        /// </summary>
        private CancellationToken cancel;

        /// <summary>
        /// Each data group has its own lock. sizeSync guards beingUploadedFiles and the size totals
        /// changed in OnProtected and OnProgress. failedSync guards fails and totalFailedCount. The
        /// other two guard their matching path sets.
        /// </summary>
        private readonly object sizeSync = new object();
        private readonly object failedSync = new object();
        private readonly object _unavailabledNetworkSharesSync = new object();
        private readonly object _retentionPolicySync = new object();
        private uint totalFailedCount = 0;
        private long totalFailedSize = 0;
        private uint totalUnchangedCount = 0;
        private long totalUnchangedSize = 0;
        private uint totalProtectedCount = 0;
        private long totalProtectedSize = 0;
        private uint totalTransferedCount = 0;
        private long totalTransferedCompressedSize;
        private long totalTransferedUncompressedSize;
        private uint totalSkippedCount = 0;
        private long totalDeletedByRetentionPolicy;

        /// <summary>
        /// Maps a path to the bytes uploaded so far for a large file that has not finished. Each
        /// progress event replaces the stored value rather than adding to it. The values are summed
        /// into TotalSizeProcessed and BeingUploadedFilesSize.
        /// </summary>
        private readonly Dictionary<string, long> beingUploadedFiles = new Dictionary<string, long>();
        /// <summary>
        /// Maps a failure message, with the path removed, to every path that failed with that
        /// message. Keys are compared without regard to case.
        /// </summary>
        private readonly Dictionary<string, List<string>> fails = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _unavailabledNetworkShares = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _filesFoundByRetentionPolicy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Once ResetCanceledState sets this, IsCanceled reports false even if the token stays
        /// cancelled, and IsFailed can again report a recorded error.
        /// </summary>
        private bool _isCanceledStateReseted = false;
        private Exception error;

        private static readonly ILog Log = Context.I.LogManager.GetLog<BackupStatistics>();

        public BackupStatistics(CancellationToken cancel)
        {
            this.cancel = cancel;
            BackupStarted = DateTime.Now;
        }

        public Exception Error
        {
            get { return error; }
        }

        public bool IsFailed
        {
            // A cancelled run is never reported as failed, even when SetCompleted stored an
            // exception.
            get { return !IsCanceled && Error != null; }
        }

        public bool IsCanceled
        {
            get { return !_isCanceledStateReseted && cancel.IsCancellationRequested; }
        }

        public void ResetCanceledState()
        {
            _isCanceledStateReseted = true;
        }

        public DateTime BackupStarted { get; protected set; }

        public DateTime BackupCompleted { get; protected set; }

        public void SetCompleted(Exception ex)
        {
            // A null argument marks the run as successful, because IsFailed tests Error against
            // null.
            error = ex;
            BackupCompleted = DateTime.Now;
        }

        public void AddUnavailableNetworkShares(string path)
        {
            lock (_unavailabledNetworkSharesSync)
            {
                _unavailabledNetworkShares.Add(path);
            }
        }

        public void AddUnavailableNetworkShares(IEnumerable<string> pathes)
        {
            lock(_unavailabledNetworkSharesSync)
            {
                foreach (var path in pathes)
                {
                    _unavailabledNetworkShares.Add(path);
                }
            }
        }

        public void AddFilesFoundByRetentionPolicy(string path)
        {
            lock (_retentionPolicySync)
            {
                _filesFoundByRetentionPolicy.Add(path);
            }
        }

        public void AddFilesFoundByRetentionPolicy(IEnumerable<string> pathes)
        {
            lock(_retentionPolicySync)
            {
                foreach (var path in pathes)
                {
                    _filesFoundByRetentionPolicy.Add(path);
                }
            }
        }

        /// <summary>
        /// Adds a count of deleted files, not a size. Interlocked allows this to be called from
        /// several threads at once.
        /// </summary>
        public void AddFileDeletedByRetentionPolicy(long amountOfDeletedFiles)
        {
            Interlocked.Add(ref totalDeletedByRetentionPolicy, amountOfDeletedFiles);
        }

        void IFileErrorListener.OnFailed(string path, Exception exception)
        {
            // Failures arriving after cancellation is requested are neither counted nor grouped.
            if (cancel.IsCancellationRequested)
                return;
            var resultma = exception.Message;
            // The path is removed so messages that differ only in the path fall into one group.
            // For example, "Could not find file 'C:\a.txt'." for path C:\a.txt becomes "Could not
            // find file ''.".
            if(resultma.IndexOf(path, StringComparison.Ordinal) != -1)
            {
                resultma = resultma.Replace(path, "");
            }
            lock (failedSync)
            {
                totalFailedCount ++;
                List<string> list;
                if (!fails.TryGetValue(resultma, out list))
                {
                    list = new List<string>();
                    fails[resultma] = list;
                }
                list.Add(path);
            }
            Log.Warn("<< FAILED FILE: [{0}] - {1}", path, resultma);
        }

        /// <summary>
        /// Returns the failure groups sorted by the number of paths, largest first. A top of 0 or
        /// less returns every group; otherwise only the first top groups are returned. The array is
        /// built under failedSync.
        /// </summary>
        public KeyValuePair<string, List<string>>[] GetFails(int top = -1)
        {
            lock(failedSync)
            {
                return
                    top > 0
                        ? fails.ToList().OrderByDescending(pair => pair.Value.Count).Take(top).ToArray()
                        : fails.ToList().OrderByDescending(pair => pair.Value.Count).ToArray();
            }
        }

        void IFileEventListener.OnSkipped(string path)
        {
            totalSkippedCount ++;
            Log.Warn("<<  SKIPPED: [{0}]", path);
        }

        void IFileEventListener.OnUnchanged(IProtectRecord record)
        {
            totalUnchangedCount++;
            // Unchanged files add their full size to the processed total, but they are not counted
            // as transferred.
            totalUnchangedSize += record.FileSize;
        }

        void IFileEventListener.OnProtected(IProtectRecord record)
        {
            lock (sizeSync)
            {
                // The partial byte count is removed before the full FileSize is added, so
                // TotalSizeProcessed does not count the same file twice. The compressed total
                // grows only when the record reports a compressed size above zero.
                beingUploadedFiles.Remove(record.Path);
                totalProtectedSize += record.FileSize;
                totalProtectedCount++;
                totalTransferedCount ++;
                totalTransferedUncompressedSize += record.FileSize;
                if(record.CompressedFileSize > 0)
                {
                    totalTransferedCompressedSize += record.CompressedFileSize;
                }
            }
        }

        void IFileEventListener.OnProgress(IProgressItem item)
        {
            // Only large-file upload progress is tracked. On completion, the stored partial bytes
            // move into totalFailedSize if the item carries an exception; otherwise they are
            // dropped, because OnProtected adds the full size. Progress of zero is not stored.
            if (item.Operation == ProgressItemOperation.UploadingLargeFile)
            {
                lock (sizeSync)
                {
                    if (item.IsCompleted)
                    {
                        long value;
                        if (beingUploadedFiles.TryGetValue(item.SourcePath, out value))
                        {
                            if(item.Exception!=null)
                                totalFailedSize += value;

                            beingUploadedFiles.Remove(item.SourcePath);
                        }
                    }
                    else if (item.Progress.Value > 0)
                    {
                        beingUploadedFiles[item.SourcePath] = item.Progress.Value;
                    }
                }
            }
        }

        public void OnHashCalculated(IProtectRecord record)
        {
        }

        /// <summary>
        /// Skipped files count toward TotalCount but not toward TotalProcessedCount.
        /// </summary>
        public long TotalCount
        {
            get
            {
                return totalFailedCount + totalUnchangedCount + totalProtectedCount + totalSkippedCount;
            }
        }

        public long TotalProcessedCount
        {
            get
            {
                return totalFailedCount + totalUnchangedCount + totalProtectedCount;
            }
        }

        public long TotalSizeProcessed
        {
            get
            {
                lock (sizeSync)
                {
                    // For example, failed 100 + unchanged 200 + protected 300 + 50 bytes of an
                    // unfinished upload gives 650.
                    return totalFailedSize + totalUnchangedSize + totalProtectedSize + beingUploadedFiles.Values.Sum();
                }
            }
        }

        public uint TotalFailedCount { get { return totalFailedCount; } }
        public uint TotalUnchangedCount { get { return totalUnchangedCount; } }
        public uint TotalProtectedCount { get { return totalProtectedCount; } }
        public uint TotalTransferedCount { get { return totalTransferedCount; } }
        public uint TotalSkippedCount { get { return totalSkippedCount; } }
        public long TotalFailedSize { get { lock (sizeSync) { return totalFailedSize; } } }
        public long TotalProtectedSize { get { lock (sizeSync) { return totalProtectedSize; } } }
        public long BeingUploadedFilesSize { get { lock (sizeSync) { return beingUploadedFiles.Values.Sum(); } } }
        public long TotalUnchangedSize { get { return totalUnchangedSize; } }
        public long TotalTransferedCompressedSize { get { return totalTransferedCompressedSize; } }
        public long TotalTransferedUncompressedSize { get { return totalTransferedUncompressedSize; } }
        Total IBackupStatistics.FilesFailed { get { return new Total(TotalFailedCount, TotalFailedSize); } }
        Total IBackupStatistics.FilesProtected { get { return new Total(TotalProtectedCount, TotalProtectedSize); } }
        /// <summary>
        /// No size is recorded for skipped files, so their Total always carries 0 bytes.
        /// </summary>
        Total IBackupStatistics.FilesSkipped { get { return new Total(TotalSkippedCount, 0); } }
        /// <summary>
        /// The transferred Total reports the compressed byte count, not the uncompressed one.
        /// </summary>
        Total IBackupStatistics.FilesTransfered { get { return new Total(TotalTransferedCount, TotalTransferedCompressedSize); } }
        Total IBackupStatistics.FilesUnchanged { get { return new Total(TotalUnchangedCount, TotalUnchangedSize); } }

        string IBackupStatistics.Summary
        {
            get
            {
                // Cancellation is checked first. A run that is neither cancelled nor failed has a
                // null summary.
                if (IsCanceled)
                {
                    return "Backup was cancelled.";
                }
                if (IsFailed)
                {
                    return ExceptionHelper.AllMessages(Error);
                }
                return null;
            }
        }

        string[] IBackupStatistics.GetUnavailableNetworkShares()
        {
            lock (_unavailabledNetworkSharesSync)
            {
                return _unavailabledNetworkShares.ToArray();
            }
        }

        string[] IBackupStatistics.GetFilesFoundByRetentionPolicy()
        {
            lock (_retentionPolicySync)
            {
                return _filesFoundByRetentionPolicy.ToArray();
            }
        }

        long IBackupStatistics.FilesRemoveByRetentionPolicy
        {
            get { return totalDeletedByRetentionPolicy; }
        }
    }
}
