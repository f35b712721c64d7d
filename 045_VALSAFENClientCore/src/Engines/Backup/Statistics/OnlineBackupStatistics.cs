/*
 * Accumulates live statistics for one backup run from event-bus notifications: counts and sizes of
 * uploaded, unchanged, failed, modified, locally protected and retention-policy files, plus
 * per-file byte progress. The public constructor subscribes the handlers. They update counters
 * with Interlocked operations and keep in-flight files in a concurrent dictionary until an upload,
 * processed or failure event removes them. Failures are grouped by reason, with the file path
 * stripped from the message, and each group gets an id from a counter that warning groups also
 * draw from. GetCurrentState snapshots everything into a BackupStateCounters object, and Dispose
 * unsubscribes from the bus.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.ObraLio.Contracts;
using FileState = DorbeVex.ObraLio.Contracts.FileState;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
	public class OnlineBackupStatistics : IOnlineBackupStatistics, IBackupStatistics, IDisposable
	{
		public DateTime DateCreated { get; } = SystemClock.Now;

		/// <summary>
		/// Sets only the cancel flag and subscribes to nothing, leaving Bus null; derived types
		/// using it pick their own events.
		/// </summary>
		protected OnlineBackupStatistics(bool isCancelled = false)
		{
			IsBackupCanceled = isCancelled;
		}

		public OnlineBackupStatistics(IEventBus eventBus, bool isCancelled = false) : this(isCancelled)
		{
			Guard.AgainstNull(eventBus, "eventBus");

			Bus = eventBus;
			eventBus.Event<BackupSummaryEvent>().Subscribe(BackupSummaryHandler);
			eventBus.Event<FileStarted>().Subscribe(FileStartedHandler);
			eventBus.Event<BytesProgress>().Subscribe(BytesProgressHandler);
			eventBus.Event<FileUploaded>().Subscribe(FileUploadedHandler);
			eventBus.Event<FileFailed>().Subscribe(FileFailedHandler);
			// Warnings are only queued here; grouping by reason happens when GetWarningFileGroups
			// is called.
			eventBus.Event<FileWarning>().Subscribe(args => _warningFiles.Enqueue(args));
			// Protection failures share the failure handler, so they count toward FailedFilesCount
			// and the failure groups.
			eventBus.Event<ProtectFileFailed>().Subscribe(FileFailedHandler);
			eventBus.Event<FilesUnchanged>().Subscribe(FileUnchangedHandler);
			eventBus.Event<AgentStateChanged>().Subscribe(AgentStateHandler);
			eventBus.Event<BackupCompleted>().Subscribe(BackupCompletedHandler);
			eventBus.Event<PolicyApplied>().Subscribe(PolicyAppliedHandler);
			eventBus.Event<FileProcessed>().Subscribe(FileProcessedHandler);
			eventBus.Event<FilesProcessed>().Subscribe(FileListProcessedHandler);
			eventBus.Event<FilesUnderRetentionPolicy>().Subscribe(FileUnderRetentionPolicyHandler);
			eventBus.Event<FileToRemoveByRetentionPolicy>().Subscribe(FileToRemoveByRetentionPolicyHandler);
			eventBus.Event<FileDeletedByRetentionPolicy>().Subscribe(FileDeletedByRetentionPolicyHandler);
			eventBus.Event<FileProtectedLocally>().Subscribe(FileLocallyProtectedHandler);
		}

		public IEventBus Bus { get; }
		public string BackupSummary { get; private set; }

		public virtual int ProgressPercent
		{
			get
			{
				// A zero or negative backup-set size, as before BackupSummaryEvent arrives, yields
				// 0 instead of a division by zero.
				if (BackupsetFilesSize <= 0)
					return 0;

				// Completed bytes over backup-set bytes, rounded to two decimals and scaled:
				// uploaded 300 + failed 50 + unchanged 150 over 1000 gives 0.50, so 50; nothing
				// caps the result at 100.
				return (int)(Math.Round(((float)(UploadedFilesSize + FailedFilesSize + UnchangedFilesSize)) / BackupsetFilesSize, 2) * 100);
			}
		}

		public long UploadedFilesCount => _uploadedFilesCount;
		public long UploadedFilesSize => _uploadedFilesSize;
		
		public long UploadedFilesSizeTransferred => _uploadedFilesSizeTransferred;

		/// <summary>
		/// Keyed by the failure reason, compared case-insensitively under the current culture, so
		/// reasons differing only in case share one group.
		/// </summary>
		private readonly ConcurrentDictionary<string, FailedItemsDetails> _failedFilesGroups = new ConcurrentDictionary<string, FailedItemsDetails>(StringComparer.CurrentCultureIgnoreCase);
		private long _failedFilesCount;

		public long FailedFilesCount
		{
			get => _failedFilesCount;
			protected set => _failedFilesCount = value;
		}

		private long _failedFilesSize;
		public long FailedFilesSize => _failedFilesSize;

		private long _filesUnderRetentionPolicyCount;
		public long FilesUnderRetentionPolicyCount => _filesUnderRetentionPolicyCount;

		private long _filesUnderRetentionPolicySize;
		public long FilesUnderRetentionPolicySize => _filesUnderRetentionPolicySize;

		private long _modifiedFilesCount;
		public long ModifiedFilesCount => _modifiedFilesCount;

		private long _modifiedFilesSize;
		public long ModifiedFilesSize => _modifiedFilesSize;

		private long _locallyProtectedCount;
		public long LocallyProtectedFilesCount => _locallyProtectedCount;

		private long _locallyProtectedSize;
		public long LocallyProtectedFilesSize => _locallyProtectedSize;

		/// <summary>
		/// Shared source of group ids for both failed and warning groups; ids only increase.
		/// </summary>
		private int _currentBackupScopeIdentity;
		private readonly ConcurrentDictionary<string, FileDeletedByRetentionPolicyLocation> _filesDeletedByRetentionPolicy = new ConcurrentDictionary<string, FileDeletedByRetentionPolicyLocation>();
		private readonly ConcurrentDictionary<string, FileRetentionPolicyInfo> _filesToDeleteByRetentionPolicy = new ConcurrentDictionary<string, FileRetentionPolicyInfo>();
		private readonly ConcurrentQueue<FileArgs> _warningFiles = new ConcurrentQueue<FileArgs>();
		/// <summary>
		/// Remembers the id given to each warning reason so repeated calls to
		/// GetWarningFilesDetails report the same id.
		/// </summary>
		private readonly ConcurrentDictionary<string, int> _warningFilesGroups = new ConcurrentDictionary<string, int>();
		public bool HasErrors => _failedFilesGroups.Count > 0;
		public bool HasWarnings => _warningFiles.Count > 0;

		private long _unchangedFilesCount;

		public long UnchangedFilesCount
		{
			get => _unchangedFilesCount;
			protected set => _unchangedFilesCount = value;
		}

		private long _unchangedFilesSize;

		public long UnchangedFilesSize
		{
			get => _unchangedFilesSize;
			protected set => _unchangedFilesSize = value;
		}

		/// <summary>
		/// Locally protected and retention-policy files are not part of these totals.
		/// </summary>
		public virtual long TotalFilesCount => UploadedFilesCount + FailedFilesCount + UnchangedFilesCount;
		public virtual long TotalFilesSize => UploadedFilesSize + _failedFilesSize + UnchangedFilesSize;
		
		public long BackupsetFilesCount { get; set; }
		public long BackupsetFilesSize { get; set; }
		public long UploadAndUnchangedSize => UploadedFilesSize + UnchangedFilesSize;

		private long _uploadedFilesCount;
		private long _uploadedFilesSize;
		private long _uploadedFilesSizeTransferred;
		private FileState _lastUpdatedFile;
		/// <summary>
		/// Keyed by file name; the FileState objects are mutated in place by the handlers while
		/// they stay here.
		/// </summary>
		protected readonly ConcurrentDictionary<string, FileState> FilesInProgress = new ConcurrentDictionary<string, FileState>();

		public bool IsBackupCanceled { get; protected set; }
		public bool IsPolicyApplied { get; private set; }
		public bool IsBackupFailed => Exception != null;

		public Exception Exception { get; private set; }

		public IReadOnlyCollection<FileGroup> GetFailedFileGroups(int top = int.MaxValue)
		{
			// Largest groups first; top limits how many groups are returned, not how many files.
			return _failedFilesGroups
				.OrderByDescending(pair => pair.Value.Count)
				.Take(top)
				.Select(p => new FileGroup(p.Key, p.Value.GetAffectedItems()))
				.ToArray();
		}

		public IReadOnlyCollection<FileGroup> GetWarningFileGroups(int top = int.MaxValue)
		{
			var groups = new Dictionary<string, List<string>>();
			
			// ToArray takes a snapshot of the queue, so warnings enqueued during the loop are not
			// seen.
			foreach (var warningFile in _warningFiles.ToArray())
			{
				// Removing the path turns the message into a reason shared across files, e.g.
				// "Access denied: C:\a.txt" becomes "Access denied: "; this Replace is
				// case-sensitive, unlike the one in FileFailedHandler.
				var reason = warningFile.Message.Replace(warningFile.Path, "");
				
				if (!groups.TryGetValue(reason, out var files))
				{
					files = new List<string>();
					groups[reason] = files;
				}
				
				files.Add(warningFile.Path);
			}
			
			return groups
				.OrderByDescending(pair => pair.Value.Count)
				.Take(top)
				.Select(pair => new FileGroup(pair.Key, pair.Value))
				.ToArray();
		}

		public IReadOnlyCollection<FailedItemsDetailsWithReason> GetFailedFilesDetails(int top = int.MaxValue)
		{
			// Ties in group size are ordered by BackupScopeErrorId.
			return _failedFilesGroups.OrderByDescending(pair => pair.Value.Count).ThenBy(pair => pair.Value.BackupScopeErrorId)
				.Select(item => new FailedItemsDetailsWithReason(item.Key, item.Value))
				.Take(top)
				.ToArray();
		}

		public IReadOnlyCollection<FailedItemsDetailsWithReason> GetWarningFilesDetails(int top = int.MaxValue)
		{
			var warningGroups = new List<KeyValuePair<string, FailedItemsDetails>>();
			
			foreach (var fileGroup in GetWarningFileGroups())
			{
				// Reuses a stored id, otherwise takes a new one from the shared counter; if
				// another thread adds the reason first, that thread's id is read back and the
				// counter value taken here goes unused.
				if (!_warningFilesGroups.TryGetValue(fileGroup.Reason, out var backupId) && //We've already added it
				    !_warningFilesGroups.TryAdd(fileGroup.Reason, backupId = Interlocked.Increment(ref _currentBackupScopeIdentity))) //We can't add it
					_warningFilesGroups.TryGetValue(fileGroup.Reason, out backupId); //Id already exists add get it
				
				// Details are rebuilt from the queue on every call; only the ids persist between
				// calls.
				var details = new FailedItemsDetails(backupId);
				
				fileGroup.Files.ForEach(item => details.AddAffectedItem(item));
				
				warningGroups.Add(new KeyValuePair<string, FailedItemsDetails>(fileGroup.Reason, details));
			}
			
			return warningGroups
				.OrderByDescending(t => t.Value.Count)
				.Select(item => new FailedItemsDetailsWithReason(item.Key, item.Value))
				.Take(top)
				.ToArray();
		}

		public void AddFail(string itemName, string reason)
		{
			// A path already recorded under any reason is ignored, so a file is kept under the
			// first reason seen; this scans every group.
			if (_failedFilesGroups.Any(item => item.Value.Contains(itemName)))
				return;
			
			if (!_failedFilesGroups.TryGetValue(reason, out var failedFilesGroup))
			{
				// The id is drawn before TryAdd, so losing a race leaves a gap in the id sequence,
				// though ids stay unique.
				failedFilesGroup = new FailedItemsDetails(Interlocked.Increment(ref _currentBackupScopeIdentity));
				if (!_failedFilesGroups.TryAdd(reason, failedFilesGroup)) //We've already added it
					_failedFilesGroups.TryGetValue(reason, out failedFilesGroup); //Id already exists add get it;
			}
			
			failedFilesGroup.AddAffectedItem(itemName);
		}

		public virtual BackupStateCounters GetCurrentState()
		{
			var result = new BackupStateCounters
			{
				UploadedFilesCount = UploadedFilesCount,
				UploadedFilesSize = UploadedFilesSize,
				UploadedActualFilesSize = UploadedFilesSizeTransferred,

				UnchangedFilesCount = UnchangedFilesCount,
				UnchangedFilesSize = UnchangedFilesSize,

				FailedFilesCount = FailedFilesCount,
				FailedFilesSize = FailedFilesSize,
				TotalFilesCount = TotalFilesCount,
				TotalFilesSize = TotalFilesSize,

				LocallyProtectedFilesCount = LocallyProtectedFilesCount,
				LocallyProtectedFilesSize = LocallyProtectedFilesSize,

				IsCanceled = IsBackupCanceled,

			};

			result.Error = Exception == null ? string.Empty : Exception.Message;
			result.DateCreated = DateCreated;
			result.BackupsetFilesCount = BackupsetFilesCount;
			result.BackupsetFilesSize = BackupsetFilesSize;
			result.Fails = new List<FailTypeInfo>();

			result.ModifiedFilesCount = ModifiedFilesCount;
			result.ModifiedFilesSize = ModifiedFilesSize;

			var fileStates = FilesInProgress.Values.ToArray(); //Get Copy
			// Bytes of finished files plus partial bytes of in-flight files not marked Uploaded,
			// e.g. TotalFilesSize 500 with in-flight progress 40 and 60 gives 600.
			result.CurrentProgress = TotalFilesSize + fileStates.Where(f => f.Status != FileStatus.Uploaded.Description()).Sum(fs => fs.Progress);

			result.FileStatuses = fileStates;
			result.LastUpdatedFile = _lastUpdatedFile;
			result.ProgressPercent = ProgressPercent;
			result.IsProgressPercent = IsProgressPercent;

			return result;
		}

		public List<FileRetentionPolicyInfo> GetFilesToDelete()
		{
			return _filesToDeleteByRetentionPolicy.Values.ToList();
		}

		public List<KeyValuePair<string, FileDeletedByRetentionPolicyLocation>> GetDeletedFiles()
		{
			return _filesDeletedByRetentionPolicy.ToList();
		}


		public bool IsProgressPercent { get; protected set; }
		public BackupType BackupType { get; set; }
		public virtual string GetBackupTypeDescription() => BackupType.Description();

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Null-conditional because the protected constructor leaves Bus unset.
				Bus?.Unsubscribe(this);
			}
		}

		protected void AgentStateHandler(AgentState agentState)
		{
			// Any state other than Cancel clears the flag, so a later state change undoes a
			// cancellation.
			IsBackupCanceled = agentState == AgentState.Cancel;
		}

		protected void BackupCompletedHandler(BackupCompletedArgs args)
		{
			Exception = args.Error;
			BackupSummary = args.Summary;
		}

		protected virtual void FileUnchangedHandler(long count, long size)
		{
			Interlocked.Add(ref _unchangedFilesCount, count);
			Interlocked.Add(ref _unchangedFilesSize, size);
		}

		protected virtual void FileUnderRetentionPolicyHandler(long count, long size)
		{
			Interlocked.Add(ref _filesUnderRetentionPolicyCount, count);
			Interlocked.Add(ref _filesUnderRetentionPolicySize, size);
		}

		/// <summary>
		/// add to dictionary files to be deleted by retention policy
		/// </summary>
		/// <param name="fileRetentionPolicyInfo"></param>
		protected virtual void FileToRemoveByRetentionPolicyHandler(FileRetentionPolicyInfo fileRetentionPolicyInfo)
		{
			// Replaces any existing entry, so the last event for a full name wins.
			_filesToDeleteByRetentionPolicy.AddOrUpdate(fileRetentionPolicyInfo.FullName, fileRetentionPolicyInfo, (_, __) => fileRetentionPolicyInfo);
		}

		protected void FileDeletedByRetentionPolicyHandler(FileDeletedByRetentionPolicyArgs fileDeletedByRetentionPolicy)
		{
			// TryAdd keeps the first location reported for a full name and ignores later ones.
			_filesDeletedByRetentionPolicy.TryAdd(fileDeletedByRetentionPolicy.FullName, fileDeletedByRetentionPolicy.Location);
		}

		protected void FileLocallyProtectedHandler(long count, long size)
		{
			Interlocked.Add(ref _locallyProtectedCount, count);
			Interlocked.Add(ref _locallyProtectedSize, size);
		}

		protected virtual void FileUploadedHandler(FileUploadedArgs file)
		{
			Interlocked.Increment(ref _uploadedFilesCount);
			Interlocked.Add(ref _uploadedFilesSize, file.Size);
			Interlocked.Add(ref _uploadedFilesSizeTransferred, file.Uploaded);
			// Null means newness is unknown and true means a new file; only false counts as
			// modified, adding the whole file size.
			if (file.IsNew != null)
			{
				if (!file.IsNew.Value)
				{
					Interlocked.Increment(ref _modifiedFilesCount);
					Interlocked.Add(ref _modifiedFilesSize, file.Size);
				}
			}

			SetLastUpdatedNull();

			if (FilesInProgress.TryGetValue(file.Path, out var fileState))
			{
				// The state object stays referenced by _lastUpdatedFile after it leaves the
				// dictionary, so its final progress and status remain visible in GetCurrentState.
				fileState.Progress = fileState.Size;
				fileState.Status = FileStatus.Downloaded.Description();
				_lastUpdatedFile = fileState;
				RemoveFileFromFilesInProgress(fileState);
			}
		}

		protected virtual void FileProcessedHandler(string fileName, long size)
		{
			SetLastUpdatedNull();

			if (FilesInProgress.TryGetValue(fileName, out var fileState))
			{
				fileState.Progress = fileState.Size;
				fileState.Status = FileStatus.Downloaded.Description();
				_lastUpdatedFile = fileState;
				RemoveFileFromFilesInProgress(fileState);
			}
		}

		/// <summary>
		/// Hook invoked once a file has actually been removed from FilesInProgress; it does nothing
		/// here.
		/// </summary>
		protected virtual void FileProcessingCompleted(FileState file)
		{

		}

		protected void FileStartedHandler(string fileName, long size, FileStatus status)
		{
			SetLastUpdatedNull();

			// A new name gets a state with zero progress; a restarted name keeps its object but
			// resets progress to 0 and takes the new size and status.
			_lastUpdatedFile = FilesInProgress.AddOrUpdate(fileName,
				_ => new FileState { Name = fileName, Size = size, Status = status.Description() },
				(_, currentFileState) =>
				{
					currentFileState.Status = status.Description();
					currentFileState.Progress = 0;
					currentFileState.Size = size;
					return currentFileState;
				});
		}

		protected void BytesProgressHandler(string fileName, long progress)
		{
			SetLastUpdatedNull();
			if (FilesInProgress.TryGetValue(fileName, out var fileState))
			{
				// Progress accumulates, so reports of 100 and then 250 give 350; reports for files
				// never started are ignored.
				fileState.Progress += progress;
				_lastUpdatedFile = fileState;
			}
		}

		protected void PolicyAppliedHandler()
		{
			IsPolicyApplied = true;
		}

		private void FileFailedHandler(FileArgs file)
		{
			// Count and size grow only the first time a path fails. This check must run before
			// AddFail, which records the path and would otherwise make every failure look like a
			// repeat.
			if (_failedFilesGroups.All(item => !item.Value.Contains(file.Path)))
			{
				Interlocked.Increment(ref _failedFilesCount);
				Interlocked.Add(ref _failedFilesSize, file.Size);
			}

			// A null or empty message gives the empty reason, so such failures all share one
			// group.
			var shortMessage = string.IsNullOrEmpty(file.Message) ? String.Empty : file.Message.Replace(file.Path, string.Empty, StringComparison.OrdinalIgnoreCase);
			AddFail(file.Path, shortMessage);
			SetLastUpdatedNull();
			
			if (!FilesInProgress.TryGetValue(file.Path, out var fileState))
				return;
			
			fileState.Status = FileStatus.Fail.Description();
			_lastUpdatedFile = fileState;
			RemoveFileFromFilesInProgress(fileState);
		}

		private void BackupSummaryHandler(BackupSummary bkpSummary)
		{
			// These totals are the denominator ProgressPercent divides by.
			BackupsetFilesCount = bkpSummary.FilesTotal.Count;
			BackupsetFilesSize = bkpSummary.FilesTotal.Size;
		}

		private void FileListProcessedHandler(IEnumerable<string> names, long size)
		{
			SetLastUpdatedNull();
			foreach (string s in names)
			{
				if (FilesInProgress.TryGetValue(s, out var fileState))
				{
					// Unlike the single-file handlers, progress is left as reported instead of
					// being set to the full size.
					fileState.Status =FileStatus.Downloaded.Description();
					_lastUpdatedFile = fileState;
					RemoveFileFromFilesInProgress(fileState);
				}
			}
		}

		/// <summary>
		/// Each handler clears this first, so it is non-null only when the latest event touched an
		/// in-progress file.
		/// </summary>
		private void SetLastUpdatedNull()
		{
			_lastUpdatedFile = null;
		}

		private void RemoveFileFromFilesInProgress(FileState file)
		{
			// TryRemove rebinds file to the removed instance, and only the caller that actually
			// removed it runs the hook, so a file completed twice triggers it once.
			if (FilesInProgress.TryRemove(file.Name, out file))
			{
				FileProcessingCompleted(file);
			}
		}

		protected void AddUploadedFilesSize(long size)
		{			
			// Subtracts size from the uploaded total, then clamps negatives to 0: 100 minus 150
			// leaves 0.
			Interlocked.Add(ref _uploadedFilesSize, -size); //operator -= is not atomic in 32-bit environments. 

			if (_uploadedFilesSize < 0)
				_uploadedFilesSize = 0;
		}

		protected void DecrementUploadedFilesCount()
		{
			Interlocked.Decrement(ref _uploadedFilesCount);
		}

	}
}
