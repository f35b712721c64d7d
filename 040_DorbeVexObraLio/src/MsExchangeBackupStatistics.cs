/*
 * Tracks progress and outcome counters for a database backup by subscribing handlers to backup
 * events on an event bus and folding them into shared fields and the per-file status map inherited
 * from OnlineBackupStatistics. Database and step start events clear the status map and the
 * processed size, so later file events describe only the current database or step. Database
 * failures, unavailability and cancellations add to fail counters, and failed and unavailable
 * databases are also folded into the total counts. GetCurrentState reads all of this into a
 * BackupStateCounters snapshot, whose current progress is the summed progress of the status
 * entries plus the processed size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Events;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using DorbeVex.Common.Events;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events.FileFolder;

namespace DorbeVex.ObraLio
{
    /// <summary>
    /// Backup statistics for MsExchange
    /// </summary>
    public class MsExchangeBackupStatistics : OnlineBackupStatistics, IBackupStatistics, IDatabaseBackupStatistics
    {
        /// <summary>
        /// Used only to record exceptions caught in FileUnchangedHandler.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLog(
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// uploadedActualDatabasesSize is reported as CurrentStepSizeToProcess and is set by
        /// DatabaseUploadStarted or BytesToProcess; databasesUploaded counts DatabaseUploaded
        /// events.
        /// </summary>
        private long uploadedActualDatabasesSize, databasesUploaded;

        /// <summary>
        /// Sum of currentDatabaseSize over each DatabaseFailed event; protected so a derived class
        /// can add to it.
        /// </summary>
        protected long failedDatabaseSize;

        /// <summary>
        /// Size of the database most recently announced by DatabaseBackupStarted; the failure,
        /// unavailability and upload handlers all charge this value, so it depends on that event
        /// arriving first for each database.
        /// </summary>
        protected long currentDatabaseSize;

        /// <summary>
        /// Running total of currentDatabaseSize over uploaded and unavailable databases, reported
        /// as DatabasesUploadedSize.
        /// </summary>
        private long currentStepDatabasesSizeToProcess;
        
        protected long failedDatabaseCount;

        /// <summary>
        /// Subscribes to nothing, so an instance built here receives no events unless a derived
        /// constructor registers the handlers itself.
        /// </summary>
        public MsExchangeBackupStatistics()
        {
            
        }

        /// <summary>
        /// A null bus throws before any field is set or any handler is registered.
        /// </summary>
        public MsExchangeBackupStatistics(IEventBus eventBus, bool isCancelled = false)
        {
            if (eventBus == null)
            {
                throw new ArgumentNullException("eventBus");
            }

            isBackupCanceled = isCancelled;

            eventBus.Event<BackupSummaryEvent>().Subscribe(DatabaseBackupSummaryHandler);
            eventBus.Event<BytesProgress>().Subscribe(BytesProgressHandler);
            eventBus.Event<FileStarted>().Subscribe(FileStartedHandler);
            eventBus.Event<FileUploaded>().Subscribe(FileUploadedHandler);
            eventBus.Event<FileProcessed>().Subscribe(FileProcessedHandler);
            eventBus.Event<DatabaseUploaded>().Subscribe(DatabaseUploadedHandler);
            eventBus.Event<FilesUnchanged>().Subscribe(FilesUnchangedHandler);
            eventBus.Event<FileUnchanged>().Subscribe(FileUnchangedHandler);
            eventBus.Event<AgentStateChanged>().Subscribe(AgentStateHandler);
            eventBus.Event<BackupCompleted>().Subscribe(BackupCompletedHandler);
            eventBus.Event<PolicyApplied>().Subscribe(PolicyAppliedHandler);
            eventBus.Event<DatabaseFailed>().Subscribe(DatabaseFailedHandler);
            eventBus.Event<DatabaseCancelled>().Subscribe(DatabaseCancelledHandler);
            eventBus.Event<DatabaseUnavailable>().Subscribe(DatabaseUnavailableHandler);
            // BytesToProcess marks the start of a backup step and is routed to
            // BackupStepStartedHandler.
            eventBus.Event<BytesToProcess>().Subscribe(BackupStepStartedHandler);
            eventBus.Event<DatabaseUploadStarted>().Subscribe(DatabaseUploadStartedHandler);
            eventBus.Event<DatabaseBackupStarted>().Subscribe(DatabaseBackupStartedHandler);
        }

        /// <summary>
        /// Overwrites rather than accumulates, so the backup set and unchanged totals come from the
        /// last summary received.
        /// </summary>
        protected void DatabaseBackupSummaryHandler(BackupSummary bkpSummary)
        {
            BackupsetFilesCount = bkpSummary.FilesTotal.Count;
            BackupsetFilesSize = bkpSummary.FilesTotal.Size;
            unchangedFilesCount = bkpSummary.FilesUnchanged.Count;
            unchangedFilesSize = bkpSummary.FilesUnchanged.Size;
        }


        /// <summary>
        /// Failed Database Count
        /// </summary>
        public long FailedDatabaseCount { get { return failedDatabaseCount; } }

        /// <summary>
        /// Failed Database Size
        /// </summary>
        public long FailedDatabaseSize { get { return failedDatabaseSize; } }

        /// <summary>
        /// Unavailable Databases Count
        /// </summary>
        public long DatabaseUnavailableCount { get { return UnavailableDatabasesCount; } }

        /// <summary>
        /// Total Files Count
        /// </summary>
        public override long TotalFilesCount
        {
            // Counts each failed and each unavailable database as one more file: base 10, 1 failed
            // and 2 unavailable gives 13.
            get { return base.TotalFilesCount + FailedDatabaseCount + DatabaseUnavailableCount; }
        }

        /// <summary>
        /// Total Files Size
        /// </summary>
        public override long TotalFilesSize
        {
            // Only failed databases add size here; unavailable ones add nothing.
            get { return base.TotalFilesSize + FailedDatabaseSize; }
        }

        /// <summary>
        /// Adds one aggregate entry keyed by the unchanged-files resource name at full progress;
        /// TryAdd keeps the first entry, so a second call before the map is cleared changes
        /// nothing.
        /// </summary>
        protected void FilesUnchangedHandler(long count, long size)
        {
            FileState fState = new FileState
            {
                Name = Common.Resources.MsExchangeBackupStatistics_FilesUnchangedHandler_Unchanged_Files,
                Size = size,
                Progress = size,
                Status = FileStatus.NoChanges.Description()
            };
            fileStatuses.TryAdd(fState.Name, fState);
        }

        /// <summary>
        /// Starts a new database: keeps its size for later failure and upload accounting and resets
        /// per-file progress so GetCurrentState reflects only this database.
        /// </summary>
        protected void DatabaseBackupStartedHandler(string dbname, long dbSize)
        {
            currentDatabaseSize = dbSize;
            fileStatuses.Clear();
            _processedFilesSize = 0;
        }

        /// <summary>
        /// Marks a known file as unchanged at full progress, or adds a new entry; any exception is
        /// logged and not passed back to the publisher.
        /// </summary>
        protected void FileUnchangedHandler(string fileName, long size, DateTime arg3)
        {
            FileStatus fileStatus = FileStatus.NoChanges;
            try
            {
                FileState fState;
                bool fileExists = fileStatuses.TryGetValue(fileName, out fState);
                if (fileExists)
                {
                    fState.Status = fileStatus.Description();
                    fState.Progress = size;
                    fState.Size = size;
                }
                else
                {
                    FileState newFState = new FileState { Name = fileName, Size = size, Progress = size, Status = fileStatus.ToString() };
                    fileStatuses.TryAdd(newFState.Name, newFState);
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex);
            }
        }

        protected override void FileUploadedHandler(FileUploadedArgs file)
        {
            // Shares uploadedSizeSync with DatabaseUploadStarted and DatabaseUploaded, so base
            // upload accounting and the map update are not interleaved with those resets and
            // counters.
            lock (uploadedSizeSync)
            {
                 base.FileUploadedHandler(file);
                FileState fState;
                bool fileExists = fileStatuses.TryGetValue(file.Path, out fState);
                // An uploaded path with no entry yet gets one at full progress, so its whole size
                // counts toward CurrentProgress.
                if (!fileExists)
                {
                    FileState newFState = new FileState { Name = Common.Resources.MsExchangeBackupStatistics_FilesUnchangedHandler_Unchanged_Files, Size = file.Size, Progress = file.Size, Status = FileStatus.NoChanges.Description() };
                    fileStatuses.TryAdd(file.Path, newFState);
                }
                // Purging is a no-op in this class, so entries stay until the next database or
                // step start clears the map.
                PurgeCompletedFileStatuses();
            }
        }

        /// <summary>
        /// Resets per-file progress and records the database size as the current step size, under
        /// the same lock as upload handling.
        /// </summary>
        protected void DatabaseUploadStartedHandler( string dbName, long dbSize)
        {
            lock (uploadedSizeSync)
            {
                fileStatuses.Clear();
                _processedFilesSize = 0;
                uploadedActualDatabasesSize = dbSize;
            }
        }

        /// <summary>
        /// Same reset as DatabaseUploadStartedHandler, with the step size taken from
        /// BytesToProcess.
        /// </summary>
        protected void BackupStepStartedHandler(long size)
        {
            uploadedActualDatabasesSize = size;
            _processedFilesSize = 0;
            fileStatuses.Clear();
        }

        protected void DatabaseCancelledHandler(string fileName)
        {
            // A cancelled database is counted among failed files, not failed databases.
            failedFilesCount++;
        }

        /// <summary>
        /// Records the fail, counts the database as unavailable and still adds its size to the
        /// total reported as DatabasesUploadedSize.
        /// </summary>
        protected override void DatabaseUnavailableHandler(string database)
        {
            AddFail(database, string.Format(Common.Resources.MSExchangeBackupPerformer_CheckOfflineDatabases__0__Database_is_unavailable, database));
            UnavailableDatabasesCount++;
            currentStepDatabasesSizeToProcess += currentDatabaseSize;
        }

        /// <summary>
        /// The size arguments are not read; the added size comes from currentDatabaseSize set at
        /// DatabaseBackupStarted.
        /// </summary>
        protected void DatabaseUploadedHandler(string name, long size, long uploaded)
        {
            lock (uploadedSizeSync)
            {
                databasesUploaded++;
                currentStepDatabasesSizeToProcess += currentDatabaseSize;
            }
        }

        protected override void PurgeCompletedFileStatuses()
        {
            //Database is much bigger in size that its parents so we should not purge it in case of Mail Exchange
        }

        /// <summary>
        /// Builds a fresh snapshot on each call; the reported failed database count includes
        /// unavailable databases, and Fails is a new empty list.
        /// </summary>
        public override BackupStateCounters GetCurrentState()
        {
            BackupStateCounters counters = new BackupStateCounters();
            counters.UploadedFilesCount = UploadedFilesCount;
            counters.DatabasesUploaded = databasesUploaded;
            counters.DatabasesUploadedSize = currentStepDatabasesSizeToProcess;
            counters.UploadedActualFilesSize = UploadedFilesSizeTransfered;
            counters.CurrentStepSizeToProcess = uploadedActualDatabasesSize;
            counters.UnchangedFilesCount = UnchangedFilesCount;
            counters.UnchangedFilesSize = UnchangedFilesSize;
            counters.FailedDataBaseSize = FailedDatabaseSize;
            counters.FailedDatabaseCount = FailedDatabaseCount + DatabaseUnavailableCount;
            counters.FailedFilesCount = failedFilesCount;
            counters.FailedFilesSize = FailedFilesSize;
            counters.TotalFilesCount = TotalFilesCount;
            counters.TotalFilesSize = TotalFilesSize;
            counters.IsCanceled = IsBackupCanceled;
            counters.Error = Exception == null ? string.Empty : Exception.Message;
            counters.DateCreated = DateCreated;
            counters.BackupsetFilesCount = BackupsetFilesCount;
            counters.BackupsetFilesSize = BackupsetFilesSize;
            counters.Fails = new List<VALSAFEN.Contracts.Pelnotia.EmailRelay.FailTypeInfo>();

            // Taking one array of the values means the sum and FileStatuses describe the same
            // entries even if handlers change the map meanwhile.
            FileState[] fileStatusesCopy = fileStatuses.Values.ToArray();
            fileStatusesCopy = fileStatusesCopy.ToArray();

            // For example, entries at 100 and 50 with _processedFilesSize 25 give CurrentProgress
            // 175.
            counters.CurrentProgress = fileStatusesCopy.Sum(
                (e) => { return e.Progress; }) + _processedFilesSize;
            counters.FileStatuses = fileStatusesCopy;

            return counters;
        }

        /// <summary>
        /// Adds one failed database, charges the most recently started database's size to the
        /// failed size and records the fail with its reason.
        /// </summary>
        protected override void DatabaseFailedHandler(string database, string reason)
        {
            failedDatabaseCount++;
            failedDatabaseSize += currentDatabaseSize;
            AddFail(database, reason);
        }
    }
}
