/*
 * Extends online backup statistics with per-database counters for SQL and Exchange backups, fed
 * only by event-bus handlers subscribed in the constructor. A database start event sets the
 * current database size and resets in-file progress. Uploaded, failed and unavailable events then
 * add that stored size to their totals, so these totals depend on a start event arriving before
 * the outcome event. GetCurrentState copies everything into BackupStateCounters and reports
 * current progress as the bytes already uploaded in this database plus the progress of files still
 * in flight.
 */
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using DorbeVex.ObraLio.Contracts;
using FileState = DorbeVex.ObraLio.Contracts.FileState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
	public class DatabaseBackupStatistics : OnlineBackupStatistics, IDatabaseBackupStatistics, IBackupStatistics, IDisposable
	{
		/// <summary>
		/// Size of the step now running. BytesToProcess and DatabaseUploadStarted events set it,
		/// and snapshots report it unchanged.
		/// </summary>
		private long _currentStepSizeToProcess;

		private long _databaseUploadedCount;

		private long _databasesUploadedSize;

		private long _failedDatabaseSize;

		/// <summary>
		/// Size of the database whose backup started most recently. The uploaded, failed and
		/// unavailable handlers add this value rather than a size taken from their own event.
		/// </summary>
		private long _currentDatabaseSize;

		private long _failedDatabaseCount;

		/// <summary>
		/// Bytes of finished file uploads inside the current database. It is reset when a database
		/// backup or upload starts and is added to in-flight progress in snapshots.
		/// </summary>
		private long _processedFilesSizeInCurrentDb;

		/// <summary>
		/// Running total of preparing-stage bytes from PreparingBytesProgress events.
		/// </summary>
		private long _preparingFilesSize;

		public long FailedDatabaseCount => _failedDatabaseCount;

		public long FailedDatabaseSize => _failedDatabaseSize;

		/// <summary>
		/// Failed and unavailable databases count as items in the total. For example, 10 base
		/// files, 2 failed databases and 1 unavailable database give 13. The size total adds failed
		/// database bytes only.
		/// </summary>
		public override long TotalFilesCount => base.TotalFilesCount + FailedDatabaseCount + UnavailableDatabasesCount;

		public override long TotalFilesSize => base.TotalFilesSize + FailedDatabaseSize;

		public int UnavailableDatabasesCount { get; private set; }

		public DatabaseBackupStatistics(IEventBus eventBus, bool isCancelled = false)
			: base(isCancelled)
		{
			Guard.AgainstNull(eventBus, "eventBus");
			eventBus.Event<PreparingBytesProgress>().Subscribe(new Action<string, long>(PreparingBytesHandler));
			eventBus.Event<BackupSummaryEvent>().Subscribe(new Action<BackupSummary>(DatabaseBackupSummaryHandler));
			eventBus.Event<BytesProgress>().Subscribe(new Action<string, long>(BytesProgressHandler));
			eventBus.Event<FileStarted>().Subscribe(new Action<string, long, FileStatus>(FileStartedHandler));
			eventBus.Event<FileUploaded>().Subscribe(new Action<FileUploadedArgs>(FileUploadedHandler));
			// FileUploaded has two handlers: the inherited one, and this one, which also tracks
			// the bytes uploaded within the current database.
			eventBus.Event<FileUploaded>().Subscribe(new Action<FileUploadedArgs>(DatabaseFileUploadedHandler));
			eventBus.Event<FileProcessed>().Subscribe(new Action<string, long>(FileProcessedHandler));
			eventBus.Event<DatabaseUploaded>().Subscribe(new Action<string, long, long>(DatabaseUploadedHandler));
			eventBus.Event<FilesUnchanged>().Subscribe(new Action<long, long>(FileUnchangedHandler));
			eventBus.Event<AgentStateChanged>().Subscribe(new Action<AgentState>(AgentStateHandler));
			eventBus.Event<BackupCompleted>().Subscribe(new Action<BackupCompletedArgs>(BackupCompletedHandler));
			eventBus.Event<PolicyApplied>().Subscribe(new Action(PolicyAppliedHandler));
			eventBus.Event<DatabaseFailed>().Subscribe(new Action<string, string>(DatabaseFailedHandler));
			eventBus.Event<DatabaseCancelled>().Subscribe(new Action<string>(DatabaseCancelledHandler));
			eventBus.Event<DatabaseUnavailable>().Subscribe(new Action<string>(DatabaseUnavailableHandler));
			// BytesToProcess marks the start of a backup step and replaces the current step size.
			eventBus.Event<BytesToProcess>().Subscribe(new Action<long>(BackupStepStartedHandler));
			eventBus.Event<DatabaseUploadStarted>().Subscribe(new Action<string, long>(DatabaseUploadStartedHandler));
			eventBus.Event<DatabaseBackupStarted>().Subscribe(new Action<string, long>(DatabaseBackupStartedHandler));
			eventBus.Event<UploadedFileFailed>().Subscribe(new Action<long>(ExchangeFileFailedHandler));
		}

		private void DatabaseFileUploadedHandler(FileUploadedArgs file)
		{
			Interlocked.Add(ref _processedFilesSizeInCurrentDb, file.Size);
		}

		private void PreparingBytesHandler(string fileName, long progress)
		{
			Interlocked.Add(ref _preparingFilesSize, progress);
		}

		/// <summary>
		/// The reset keeps CurrentProgress scoped to one database; without it, bytes from the
		/// previous database would be counted again.
		/// </summary>
		protected void DatabaseBackupStartedHandler(string dbName, long dbSize)
		{
			_currentDatabaseSize = dbSize;
			base.FilesInProgress.Clear();
			Interlocked.Exchange(ref _processedFilesSizeInCurrentDb, 0L);
		}

		/// <summary>
		/// Upload start also sets the step size to the database size, so this phase's progress is
		/// measured against the whole database.
		/// </summary>
		protected void DatabaseUploadStartedHandler(string dbName, long dbSize)
		{
			base.FilesInProgress.Clear();
			_processedFilesSizeInCurrentDb = 0L;
			_currentStepSizeToProcess = dbSize;
		}

		protected void BackupStepStartedHandler(long size)
		{
			_currentStepSizeToProcess = size;
			base.FilesInProgress.Clear();
		}

		/// <summary>
		/// A cancelled database counts as a failed file, so FailedDatabaseCount and
		/// FailedDatabaseSize stay unchanged.
		/// </summary>
		protected void DatabaseCancelledHandler(string fileName)
		{
			base.FailedFilesCount++;
		}

		private void DatabaseUnavailableHandler(string database)
		{
			// Records a fail with a formatted message and counts it apart from failed databases.
			// The current database size is added to the uploaded-size total.
			AddFail(database, string.Format(Resources.MSExchangeBackupPerformer_CheckOfflineDatabases__0__Database_is_unavailable, database));
			UnavailableDatabasesCount++;
			_databasesUploadedSize += _currentDatabaseSize;
		}

		protected void DatabaseUploadedHandler(string name, long size, long uploaded)
		{
			Interlocked.Increment(ref _databaseUploadedCount);
			// Adds the size stored by the last database start event; the size and uploaded
			// arguments of this event are not used.
			Interlocked.Add(ref _databasesUploadedSize, _currentDatabaseSize);
		}

		public override BackupStateCounters GetCurrentState()
		{
			BackupStateCounters backupStateCounters = new BackupStateCounters
			{
				UploadedFilesCount = UploadedFilesCount,
				DatabasesUploaded = _databaseUploadedCount,
				DatabasesUploadedSize = _databasesUploadedSize,
				UploadedActualFilesSize = UploadedFilesSizeTransferred,
				CurrentStepSizeToProcess = _currentStepSizeToProcess,
				UnchangedFilesCount = UnchangedFilesCount,
				UnchangedFilesSize = UnchangedFilesSize,
				FailedDataBaseSize = _failedDatabaseSize,
				FailedDatabaseCount = (_failedDatabaseCount + UnavailableDatabasesCount),
				FailedFilesCount = FailedFilesCount,
				FailedFilesSize = FailedFilesSize,
				TotalFilesCount = TotalFilesCount,
				TotalFilesSize = TotalFilesSize,
				IsCanceled = IsBackupCanceled
			};
			// An empty string means no error was recorded.
			backupStateCounters.Error = ((Exception == null) ? string.Empty : Exception.Message);
			backupStateCounters.DateCreated = DateCreated;
			backupStateCounters.BackupsetFilesCount = BackupsetFilesCount;
			backupStateCounters.BackupsetFilesSize = BackupsetFilesSize;
			// This method puts no entries into the list.
			backupStateCounters.Fails = new List<FailTypeInfo>();
			FileState[] fileStates = base.FilesInProgress.Values.ToArray();
			// The in-flight states are copied to an array first, so the sum and the reported
			// statuses come from the same snapshot. For example, 300 uploaded bytes plus files at
			// 50 and 70 give 420.
			backupStateCounters.CurrentProgress = _processedFilesSizeInCurrentDb + fileStates.Sum((FileState fs) => fs.Progress);
			backupStateCounters.FileStatuses = fileStates;
			return backupStateCounters;
		}

		private void DatabaseFailedHandler(string database, string reason)
		{
			Interlocked.Increment(ref _failedDatabaseCount);
			Interlocked.Add(ref _failedDatabaseSize, _currentDatabaseSize);
			AddFail(database, reason);
		}

		private void ExchangeFileFailedHandler(long size)
		{
			// Lowers the uploaded file count by one and passes the size to AddUploadedFilesSize as
			// given.
			DecrementUploadedFilesCount();
			AddUploadedFilesSize(size);
		}

		private void DatabaseBackupSummaryHandler(BackupSummary bkpSummary)
		{
			// Backup-set and unchanged totals are replaced rather than summed, so a later summary
			// overwrites an earlier one.
			BackupsetFilesCount = bkpSummary.FilesTotal.Count;
			BackupsetFilesSize = bkpSummary.FilesTotal.Size;
			UnchangedFilesCount = bkpSummary.FilesUnchanged.Count;
			UnchangedFilesSize = bkpSummary.FilesUnchanged.Size;
		}
	}
}
