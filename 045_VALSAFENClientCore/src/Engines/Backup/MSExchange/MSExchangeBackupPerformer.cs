/*
 * Backs up the Microsoft Exchange databases an account has selected, uploading each database's
 * files to the cloud and resuming an interrupted upload before starting a new one.
 * GetItemsToBackup loads the online databases through a VSS-backed ExchangeManager, measures what
 * earlier runs left waiting in temp folders and raises a backup summary. Then, for each database,
 * PrepareFolder resumes or cleans up the pending folder and snapshots the backup set,
 * ProcessBackupsetFiles fingerprints and uploads it in batches, and FinalizeItemBackup moves,
 * deletes or keeps the temp files depending on the outcome. One ExchangeBackupManager per database
 * is held in a field across these calls and is disposed when the next database starts or in
 * PostBackupAction, which also reports selected databases that were not available.
 */
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.BackupPerforming;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Backup.FileFolder;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exceptions;
using DorbeVex.Client.Library.Core;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alphaleonis.Win32.Filesystem;
using System.ServiceModel;
using System.Linq;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Common.Exceptions;
using Notifications = VALSAFEN.Client.Core.Events.Notifications;
using BackupOption = VALSAFEN.Client.Core.Engines.Domain.BackupOption;

namespace VALSAFEN.Client.Core.Engines.Backup.MSExchange
{
	/// <summary>
	/// Per-run state lives in fields: the current database's backup manager, whether it is a full
	/// backup, whether a resume happened, the pending-file totals per database and a run counter
	/// for upload event handlers.
	/// </summary>
	public class MSExchangeBackupPerformer : BackupPerformerBase<ExchangeDatabase>
	{
		/// <summary>
		/// Format string whose placeholders take the server name and then the database name;
		/// CleanupFailedBackup fills it.
		/// </summary>
		private const string CantBackupAllDataMessage = "Couldn't backup all data for '{0}\\{1}' database. Backup will be performed next time uploader run.";
		/// <summary>
		/// Passed to FileEnumerator.NextFiles as the per-batch file count limit.
		/// </summary>
		private readonly int _batchCountThreshold = 2000;
		/// <summary>
		/// Passed to FileEnumerator.NextFiles as the size, 10 GB, used together with
		/// _largeFilesPerBatchThreshold.
		/// </summary>
		private readonly long _largeFileThreshold = 10.GB();
		/// <summary>
		/// Passed to FileEnumerator.NextFiles with the 10 GB size as the large-file limit per
		/// batch.
		/// </summary>
		private readonly int _largeFilesPerBatchThreshold = 5;
		/// <summary>
		/// Every database the manager knows, including offline and unselected ones; set in
		/// GetItemsToBackup and read by CheckOfflineDatabases, so it must be loaded before
		/// PostBackupAction runs.
		/// </summary>
		private IList<ExchangeDatabase> _allKnownDatabases;
		/// <summary>
		/// Manager for the database currently being processed; replaced in PrepareFolder and used
		/// again in FinalizeItemBackup for that same database.
		/// </summary>
		private ExchangeBackupManager _backupManager;
		/// <summary>
		/// Name of the file whose preparation last started; PrepareBackupStarted writes it and the
		/// progress handler wired in NewBackupManager reads it.
		/// </summary>
		private string _fileName;
		/// <summary>
		/// Count and byte size of files left in each database's pending temp folder, keyed by
		/// database name; filled once in GetItemsToBackup and read for progress in PrepareFolder.
		/// </summary>
		private Dictionary<string, CountSize> _filesWaitingForUpload;
		private bool _isFullBackup;
		/// <summary>
		/// True when a previous upload of the current database was resumed; FinalizeItemBackup then
		/// skips its own DatabaseUploaded event because the resume already raised one.
		/// </summary>
		private bool _resumeOccured;
		/// <summary>
		/// Incremented on each ProcessBackupsetFiles call so handlers left subscribed by earlier
		/// calls can tell they are stale.
		/// </summary>
		private int _uploadRunId;

		public MSExchangeBackupPerformer(IBackupSession session)
			: base(session)
		{
		}

		/// <summary>
		/// Requires Exchange credentials, refuses to run while the Exchange VSS writer is unstable,
		/// and returns only databases that are not offline, while keeping the full known list for
		/// the offline report.
		/// </summary>
		protected override IList<ExchangeDatabase> GetItemsToBackup()
		{
			// Sets the global account flag that allows uploads beyond the account size.
			Global.Account.AllowUploadOverAccountSize = true;
			// A null or empty user or password stops the run with an exception; the report flag is
			// set first so the failure is reported.
			if (string.IsNullOrEmpty(Session.Account.ExchangeUser) || string.IsNullOrEmpty(Session.Account.ExchangePassword))
			{
				Session.IsReportRequired = true;
				throw new Exception(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Please_provide_credentials_for_Exchange_Management_Console_);
			}

			IList<ExchangeDatabase> knownDatabases;
			var credentials = new WindowsCredentials(Session.Account.ExchangeUser,
				Session.Account.ExchangePassword);
			var repository = new ExchangeRepository(Session.Account.Login, credentials);
			using (
				var manager =
					new ExchangeManager(new VssBackup(true, OperationTypeWriterId.ExchangeWriterId), repository))
			{
				// The writer check runs before any database is loaded, and the using block
				// disposes the manager and its VSS object on every path out.
				if (!manager.Vss.WriterIsStable())
				{
					Session.IsReportRequired = true;
					throw new System.Runtime.Remoting.ServerException(
						string.Format(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Writer_is_in_faulty_state__Please_restart__0__service_or_reboot_the_computer_,
							manager.WriterName));
				}

				try
				{
					// Offline databases are dropped here; CheckOfflineDatabases later reports
					// selected databases missing from this list.
					knownDatabases =
						manager.LoadDatabasesForBackup()
							.Where(db => !db.Offline)
							.Cast<ExchangeDatabase>()
							.ToList();
					_allKnownDatabases = manager.GetKnownDatabases()
						.Cast<ExchangeDatabase>()
						.ToList();
				}
				catch (CredentialException ex)
				{
					Log.Error(ex, ex.Message);
					Session.IsReportRequired = true;
					throw new VALSAFENException(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Please_check_provided_credentials_for_Exchange_Management_Console);
				}
			}

			// An empty list is not an error: a warning is raised and the method goes on, so the
			// summary is still sent and the per-database loop simply has nothing to do.
			if (knownDatabases.Count == 0)
			{
				Session.Bus.Event<Notifications.Warn>().Raise(Properties.Resources.MSExchangeBackupPerformer_RunBackup_There_are_no_databases_set_up_for_backup_or_server_is_unavailable_);
				Session.IsReportRequired = true;
			}

			// Must run before PrepareFolder, which reads this dictionary to report bytes left from
			// an interrupted upload.
			_filesWaitingForUpload = GetFilesWaitingForUploadCount(knownDatabases);
			CalculateFilesSummary(knownDatabases, _filesWaitingForUpload, _allKnownDatabases);

			return knownDatabases;
		}
		/// <summary>
		/// Returns null; the summary is raised earlier, by CalculateFilesSummary inside
		/// GetItemsToBackup.
		/// </summary>
		protected override BackupSummary BuildInitialBackupSummary(IList<ExchangeDatabase> itemsToBackup)
		{
			return null;
		}
		/// <summary>
		/// Returns the list of files to upload for one database, or null when that database is
		/// skipped. Resuming comes first: files left from an interrupted upload are sent, and a new
		/// backup follows only if the resume did not fail and the schedule still calls for one.
		/// </summary>
		protected override List<DataUnit> PrepareFolder(ExchangeDatabase itemToBackup)
		{
			Log.Debug("Processing Exchange database: {0}", itemToBackup.Name);
			// Cleared per database so one database's resume does not suppress another database's
			// DatabaseUploaded event.
			_resumeOccured = false;

			// A database already marked for OnlineBackup keeps that schedule; any other takes the
			// session's schedule type.
			itemToBackup.ScheduleType = itemToBackup.ScheduleType == ScheduleTypes.OnlineBackup ? ScheduleTypes.OnlineBackup : Session.ScheduleType;

			if (Session.BackupType.HasFlag(BackupType.IncrementalOnly))
			{
				if (itemToBackup.ScheduleType == ScheduleTypes.OldBackup)
				{
					Session.Bus.Event<Notifications.Warn>().Raise(Properties.Resources.OldServerBackupSchedulingFound);
				}
				else if (itemToBackup.FullBackupDateKnown.ToUniversalTime().Date == DateTime.UtcNow.Date)
				{
					Session.Bus.Event<Notifications.Info>().Raise(Properties.Resources.SkipIncrementalDueToFullBackupToday);
					return null;
				}
			}

			Session.ResetCancellationToken();
			// Clears any error kept from the previous database, because FinalizeDatabaseBackup and
			// CleanupFailedBackup put Exception.Message into their events.
			Exception = null;

			if (Session.IsUserCanceled) return null;

			if (itemToBackup.ScheduleType == ScheduleTypes.OldBackup && !itemToBackup.IsBackupRequired(Session.BackupType))
				return null;

			// Without a temp folder nothing can be staged, so the database is reported as failed
			// and skipped.
			if (string.IsNullOrEmpty(itemToBackup.TempBackupFolder))
			{
				LogEmptyTempFolder(itemToBackup);
				return null;
			}

			Session.IsReportRequired = true;

			// OnlineBackup always runs as a full backup; other schedules ask the database for the
			// current backup type.
			_isFullBackup = itemToBackup.ScheduleType == ScheduleTypes.OnlineBackup || itemToBackup.IsFullBackup(Session.BackupType);
			Log.Debug("isFullBackup={0}", _isFullBackup);

			// One manager per database: the previous database's manager is disposed before a new
			// one is built for this database.
			DisposeBackupManager();
			_backupManager = NewBackupManager(new VssBackup(true, OperationTypeWriterId.ExchangeWriterId), itemToBackup, _isFullBackup);

			// A database in a failed state throws, so the base loop handles it as an item error
			// rather than skipping it quietly.
			if (_backupManager.IsDbInFaultedState())
			{
				throw new Exception(string.Format(Properties.Resources.ExchangeBackupManager_Unable_To_Backup_Database__0__because_it_is_in_failed_state_, itemToBackup.Name));
			}

			// A non-empty pending folder means an earlier upload of this database did not finish.
			var pendingFolder = _backupManager.GetPendingBackupFolder();
			var isIncompletedBackupExist = !string.IsNullOrEmpty(pendingFolder);

			Session.Bus.Event<DatabaseBackupStarted>().Raise(itemToBackup.Name, itemToBackup.Size);

			Log.Debug("isIncompletedBackupExist={0}", isIncompletedBackupExist);

			//Resume backup
			if (isIncompletedBackupExist)
			{
				CountSize countSize;
				if (_filesWaitingForUpload.TryGetValue(itemToBackup.Name, out countSize))
				{
					// Adds the bytes left in the temp folder to the progress total so that resumed
					// uploads count toward progress.
					Session.Bus.Event<BytesToProcess>().Raise(countSize.Size);
				}

				var uploadPendingResult = false;
				var resumeFailed = false;
				try
				{
					// On success the resumed files are moved or deleted and the database dates are
					// updated before anything new is backed up.
					uploadPendingResult = UploadPendingFilesFromPreviousBackup(pendingFolder, itemToBackup, _backupManager);
					if (uploadPendingResult)
					{
						FinalizeResumedBackup(itemToBackup, _backupManager, pendingFolder);
					}

					// Re-evaluated after the resume, since FinalizeResumedBackup may have changed
					// the database's known backup dates.
					_backupManager.IsFullBackup = _isFullBackup = itemToBackup.ScheduleType == ScheduleTypes.OnlineBackup || itemToBackup.IsFullBackup(Session.BackupType);
				}
				catch (MSExchangeBackupInconsistentException)
				{
					// There are no files to upload. Do nothing, let the backup continue and create a new full backup
					Log.Info("Previously interrupted backup not found. Starting Full Backup");
					_isFullBackup = true;
					_backupManager.IsFullBackup = true;
					resumeFailed = true;
				}
				catch (Exception exception)
				{
					// Any other resume error is recorded in the statistics and rethrown, so the
					// whole database fails.
					Session.Statistics.AddFail(itemToBackup.Name, string.Format(Properties.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, itemToBackup.Name, exception.Message));
					throw;
				}

				if (Session.IsUserCanceled)
					return null;

				Session.NetworkManager.LogoutNetworkService();
				Session.Bus.Event<FileStatusChanged>().Raise(string.Empty, FileStatus.Finishing);

				// Only a resume that actually ran marks _resumeOccured; a fallback to full backup
				// leaves it false so FinalizeItemBackup reports the new upload.
				_resumeOccured = !resumeFailed;
				if (uploadPendingResult)
				{
					Session.Bus.Event<DatabaseUploaded>()
						.Raise(itemToBackup.ServerUnit.Name + "\\" + itemToBackup.Name, itemToBackup.Size,
							_filesWaitingForUpload.TryGetValue(itemToBackup.Name, out countSize) ? countSize.Size : 0);
				}
				else
				{
					// A resume that ran but did not finish raises DatabaseFailed and skips the
					// database; a failed resume only warns and goes on to the full backup.
					if (!resumeFailed)
					{
						var message = string.Format(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Error_occured_during_database_reupload);
						Session.Bus.Event<DatabaseFailed>()
							.Raise(itemToBackup.Name, message);
						return null;
					}
					Session.Bus.Event<Notifications.Warn>().Raise(string.Format(Properties.Resources.MSExchangeBackupPerformer_UploadPendingFilesFromPreviousBackup_BackupInconsistent__0__1_EventMsg, itemToBackup.ServerUnit.Name, itemToBackup.Name));
				}

				// After a resume, an OldBackup-scheduled database may no longer need a backup, so
				// it can stop here.
				if (itemToBackup.ScheduleType == ScheduleTypes.OldBackup && !itemToBackup.IsBackupRequired(Session.BackupType))
					return null;
			}

			// Reset again so a cancellation raised during the resume does not carry over into the
			// new backup.
			Session.ResetCancellationToken();

			var str1 = string.Format(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Starting__0__backup_of__1___2__database,
				(_isFullBackup ? Properties.Resources.MSExchangeBackupPerformer_RunBackup_a_full : Properties.Resources.MSExchangeBackupPerformer_RunBackup_an_Incremental),
				itemToBackup.ServerUnit.Name,
				itemToBackup.Name);

			Session.Bus.Event<Notifications.Info>().Raise(str1);

			// The pending folder left from the resume or an earlier run is purged from the cloud
			// before a new backup starts; if that fails the database is skipped.
			if (!PurgePendingFolder(_backupManager, itemToBackup.ServerUnit.Name, itemToBackup.Name))
			{
				return null;
			}

			if (Session.IsUserCanceled) return null;

			// Databases with circular logging enabled are failed outright;
			// LogCircularLoggingEnabled raises the events and resets the stored full backup date.
			if (itemToBackup.CircularLoggingEnabled)
			{
				LogCircularLoggingEnabled(itemToBackup);
				return null;
			}

			List<ExchangeBackupsetFile> files = null;
			try
			{
				// On an empty list LogNoFiles raises an error, and files.First() then throws,
				// which the catch records and rethrows.
				files = _backupManager.GetBackupsetFiles();
				LogNoFiles(files, itemToBackup);
				// The share behind the first file's path is connected before the files are checked
				// for existence.
				Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { files.First().Path() });
				LogPreparedFiles(files);
				// Only files that still exist on disk are kept for upload.
				files = files.Where(ef => ef.Exists()).ToList();
			}
			catch (Exception ex)
			{
				Session.Statistics.AddFail(itemToBackup.Name,
					string.Format(Properties.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, itemToBackup.Name, ex.Message));
				// A BackupCanceledException is recorded but not rethrown; any other exception
				// still ends the database.
				if (!(ex is BackupCanceledException))
					throw;
			}
			finally
			{
				// The VSS backup is finalized on every path, including failures, once the file
				// list has been taken.
				_backupManager.FinalizeVssBackup();
			}

			if (Session.IsUserCanceled) return null;

			// Retention is applied before uploading, and again in FinalizeDatabaseBackup after a
			// fully successful upload.
			RetentionPolicyManager.ApplyRetentionPolicy(itemToBackup, Session);
			Session.Bus.Event<Notifications.Info>().Raise(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Uploading___EventMsg);

			return files.Cast<DataUnit>().ToList();
		}
		/// <summary>
		/// Runs after the base upload step, with uploaded telling whether it succeeded and
		/// failedDuringCurrentDbBackup counting failures for this database.
		/// </summary>
		protected override void FinalizeItemBackup(bool uploaded, IEnumerable<DataUnit> files, ExchangeDatabase itemToBackup, long failedDuringCurrentDbBackup)
		{
			base.FinalizeItemBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup);

			// Skipped after a resume because PrepareFolder already raised DatabaseUploaded for the
			// resumed files; the byte total is the current size on disk of each uploaded file.
			if (!_resumeOccured && !Session.IsUserCanceled && uploaded)
			{
				Session.Bus.Event<DatabaseUploaded>()
					.Raise(string.Format(Properties.Resources.MSExchangeBackupPerformer_RunBackup__0___1_EventMsg, itemToBackup.ServerUnit.Name, itemToBackup.Name), itemToBackup.Size, files.Sum(x => new FileInfo(x.Path()).Length));
			}

			FinalizeDatabaseBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup, _backupManager, _isFullBackup);
			// The last backup date is saved after every finalization, whether the upload succeeded
			// or not.
			_backupManager.SaveLastBackupDate();
		}
		/// <summary>
		/// Reports one database's error both as a FileFailed event for that database and as a
		/// user-facing error notification.
		/// </summary>
		protected override void OnItemProcessingError(ExchangeDatabase itemToBackup, Exception ex)
		{
			Log.Error(ex, "While running [{0}] backup.", Session.BackupType);

			var fileArgs = FileArgs.FromUnit(itemToBackup, ex.Message);
			Session.Bus.Event<FileFailed>().Raise(fileArgs);
			Session.Bus.Event<Notifications.Error>().Raise(ex.FriendlyMessage());
		}
		/// <summary>
		/// Called once after all databases; disposes the last manager, then reports selected
		/// databases that were missing from the online list.
		/// </summary>
		protected override void PostBackupAction(IList<ExchangeDatabase> itemsToBackup)
		{
			DisposeBackupManager();

			CheckOfflineDatabases(itemsToBackup);
		}
		/// <summary>
		/// Fingerprints and protects the units batch by batch and returns true only if every batch
		/// succeeded and the user did not cancel. A failed batch stops the upload through the
		/// session but the loop keeps going; a failure raised by event handlers counts the same
		/// way.
		/// </summary>
		protected override bool ProcessBackupsetFiles(ExchangeDatabase itemToBackup, List<DataUnit> backupsetUnits, ICloud cloud, IBackupSession session = null, IBackupsetFilter filter = null)
		{
			var uploadFailed = false;
			var ex = new Exception();
			// Captured by both handlers below; a later call increments the field, so handlers from
			// this call return early.
			var runId = ++_uploadRunId;

			// Only the last failure's exception is kept in ex, and that is the one the warning
			// shows.
			Action<FileArgs> onFileProtectFailed = f =>
			{
				if (runId != _uploadRunId) return;
				uploadFailed = true;
				Session.StopUpload();
				ex = new ServerTooBusyException("File protect failed");
			};

			Action<FileArgs> onFileFailed = f =>
			{
				if (runId != _uploadRunId) return;
				uploadFailed = true;
				Session.StopUpload();
				ex = new ServerTooBusyException("File protect failed");
			};

			// These handlers are never unsubscribed; those of an earlier call see a newer run id
			// and do nothing.
			Session.Bus.Event<ProtectFileFailed>().Subscribe(onFileProtectFailed);
			Session.Bus.Event<FileFailed>().Subscribe(onFileFailed);

			var fileEnumerator = new FileEnumerator(backupsetUnits, new NullBackupFilter(), Session.Bus);

			// FileEnumerator splits the units into batches by the count and large-file limits, and
			// a FileErrorHandler sends errors met while enumerating to the session bus.
			foreach (var originalBatch in fileEnumerator.NextFiles(_batchCountThreshold, _largeFileThreshold, _largeFilesPerBatchThreshold, null, new FileErrorHandler(Session.Bus)))
			{
				if (Session.IsUserCanceled)
					return false;

				try
				{
					var fingerprints = new List<Fingerprint>();
					// Cancellation is checked before each fingerprint, so a large batch can stop
					// partway through.
					foreach (var du in originalBatch)
					{
						if (Session.IsUserCanceled)
							return false;

						// The fingerprint is stored on the unit as well as in the batch list sent
						// to the cloud.
						fingerprints.Add(du.Fingerprint = Session.FingerprintCalculator.Compute(du));
					}

					if (Session.IsUserCanceled)
						return false;

					// Waits for this batch's pending uploads; a false result marks the whole call
					// as failed and stops the session's upload.
					if (!cloud.ProtectAndWaitForPendingUploads(fingerprints))
					{
						uploadFailed = true;
						Session.StopUpload();
						ex = new ServerTooBusyException("File protect failed");
					}
				}
				catch (Exception exception)
				{
					Log.Error(exception);

					uploadFailed = true;
					ex = exception;
				}
			}

			if (uploadFailed)
			{
				// The warning always uses the Incremental description, whichever backup type is
				// running.
				var details = string.Format(Properties.Resources.MSExchangeBackupPerformer_Upload_Couldn_t_upload_all__0__data___1_EventMsg,
					BackupType.Incremental.Description(),
					ex.FriendlyMessage());

				Session.Bus.Event<Notifications.Warn>().Raise(details);
			}

			// Cancellation makes the result false even if every batch succeeded.
			return Session.IsUserCanceled ? false : !uploadFailed;
		}
		/// <summary>
		/// Disposes the held manager and clears the field so it is never disposed twice.
		/// </summary>
		private void DisposeBackupManager()
		{
			if (_backupManager == null) return;

			_backupManager.Dispose();
			_backupManager = null;
		}
		/// <summary>
		/// Removes the pending folder from the cloud and returns true when there is none or the
		/// purge worked, and false after a warning otherwise.
		/// </summary>
		private bool PurgePendingFolder(ExchangeBackupManager backupManager, string serverName, string databaseName)
		{
			Session.Bus.Event<Notifications.Info>()
				.Raise(string.Format(Properties.Resources.MSExchangeBackupPerformer_PurgePendingFolder_Running_cloud_cleanup_for__0___1_, serverName, databaseName));

			var pendingFolder = backupManager.GetPendingBackupFolder();

			if (string.IsNullOrEmpty(pendingFolder))
			{
				Log.Debug("Pending folder is not set. Nothing to purge.");
				return true;
			}

			Exception exception;
			// A CommunicationException while the internet is down waits for the connection and
			// retries with no retry limit; the same error while the internet is up, or any other
			// error, gives up.
			while (true)
			{
				try
				{
					backupManager.PurgePendingBackupFolder(pendingFolder);
					return true;
				}
				catch (CommunicationException e)
				{
					if (InternetService.IsUp)
					{
						exception = e;
						break;
					}
					// Waits using the backup termination token before retrying.
					InternetService.Wait(Session.BackupTerminationToken);
					Log.Debug("Ok. Going to try to purge penging folder again.");
				}
				catch (Exception exception1)
				{
					exception = exception1;
					break;
				}
			}

			Log.Error(exception, "Failed to purge Exchange folder [{0}] from the server.", pendingFolder);
			var details = string.Format(Properties.Resources.MSExchangeBackupPerformer_PurgePendingFolder_Couldn_t_complete_cleanup_for__0__1__2_EventMsg, serverName, databaseName, exception.Message);
			Session.Bus.Event<Notifications.Warn>().Raise(details);
			return false;
		}
		/// <summary>
		/// Chooses one of three outcomes: a failed upload with files reports failure, a clean
		/// upload cleans up and marks success, and anything else (for example uploaded with 2
		/// failed files) warns and keeps the pending folder for the next run.
		/// </summary>
		private void FinalizeDatabaseBackup(bool uploaded, IEnumerable<DataUnit> files, ServerDatabase database, long failedDuringCurrentDbBackup, ExchangeBackupManager backupManager, bool isFullBackup)
		{
			Log.Debug("FinalizeDatabaseBackup started");

			if (!uploaded && files != null)
			{
				// Only when files is not null; a failed upload with null files goes to the last
				// branch.
				CleanupFailedBackup(database);
			}
			else if (uploaded && failedDuringCurrentDbBackup == 0)
			{
				CleanupTemporaryBackupFolder(database, backupManager, isFullBackup);
				// Success is recorded only after the temp folder has been cleaned up or moved to
				// the local copy.
				backupManager.SetBackupSucceeded();
				RetentionPolicyManager.ApplyRetentionPolicy(database, Session);
				Session.NetworkManager.LogoutNetworkService();
			}
			else
			{
				// If nothing reached the temp location there is nothing to resume, so the temp
				// folder is cleaned up and the pending folder cleared; otherwise both stay for the
				// next run.
				if (!backupManager.AnyFileWasUploadedToTempLocation)
				{
					Log.Debug("No files were uploaded to temp backup location");
					CleanupTemporaryBackupFolder(database, backupManager, isFullBackup);
					backupManager.ClearPendingBackupFolder();
				}

				var warnMessage = string.Format(Properties.Resources.MSExchangeBackupPerformer_FinalizeDatabaseBackup_Couldn_t_backup_all_data_for__0__1__database__Backup_will_be_performed_next_time_uploader_run_EventMsg, database.ServerUnit.Name, database.Name);

				Session.Bus.Event<Notifications.Error>().Raise(warnMessage);

				// The DatabaseFailed event carries the current database's error message, or an
				// empty one; it is not raised after a user cancel.
				var errorMessage = Exception == null ? string.Empty : Exception.Message;
				if (!Session.IsUserCanceled)
				{
					warnMessage = errorMessage;
					Session.Bus.Event<DatabaseFailed>().Raise(database.Name, string.Format(Properties.Resources.MSExchangeBackupPerformer_CleanupFailedBackup__0__Database_backup_failed___1_EventMsg, BackupOptionDescription.Get(Session.BackupOption), warnMessage));
				}
			}

			Log.Debug("FinalizeDatabaseBackup completed");
		}
		/// <summary>
		/// Either deletes the staged files or, when the latest backup is kept locally, moves them
		/// into the local copy folder. Only DirectoryNotFoundException is turned into a warning;
		/// other errors propagate to the caller.
		/// </summary>
		private void CleanupTemporaryBackupFolder(ServerDatabase database, ExchangeBackupManager backupManager, bool isFullBackup)
		{
			Log.Debug("CleanupTemporaryBackupFolder started");
			var localBackupCopyFolderPath = string.Empty;
			var tempFolderPath = string.Empty;
			try
			{
				tempFolderPath = ExchangeBackupManager.GetTempFolderPath(backupManager.CloudFolderPath, database);
				// Mapped drive paths are turned into UNC paths so the service can reach them.
				tempFolderPath = Session.NetworkManager.GetUncFromMappedPath(tempFolderPath);
				if (!database.KeepLatestBackupLocal)
				{
					if (!isFullBackup)
					{
						// For an incremental backup the parent folder is deleted instead; the
						// trailing separator is trimmed so GetDirectoryName gives the parent and
						// not the same folder, e.g. "T:\db\db_FULL\inc\" becomes "T:\db\db_FULL".
						tempFolderPath = Path.GetDirectoryName(tempFolderPath.TrimEnd(Path.DirectorySeparatorChar));
					}
					DirectorySafe.Delete(tempFolderPath, true);
					return;
				}

				localBackupCopyFolderPath = ExchangeBackupManager.GetLocalCopyFolderPath(database.Name, database);
				localBackupCopyFolderPath = Session.NetworkManager.GetUncFromMappedPath(localBackupCopyFolderPath);

				// A full backup replaces the local copy, so the old copy is deleted first; an
				// incremental adds to it.
				if (isFullBackup && Directory.Exists(localBackupCopyFolderPath))
				{
					DirectorySafe.Delete(localBackupCopyFolderPath, true);
				}

				localBackupCopyFolderPath = ExchangeBackupManager.GetLocalCopyFolderPath(tempFolderPath);
				if (!Directory.Exists(localBackupCopyFolderPath))
				{
					Directory.CreateDirectory(localBackupCopyFolderPath);
				}

				var tempDirectory = new DirectoryInfo(tempFolderPath);
				foreach (var fileInfo in tempDirectory.GetFiles())
				{
					// Each staged file is moved by name into the local copy folder; subfolders are
					// not moved.
					File.Move(fileInfo.FullName, Path.Combine(localBackupCopyFolderPath, fileInfo.Name));
				}

				var dbTempFolder = ExchangeBackupManager.GetTempFolderPath(database.Name, database);
				DirectorySafe.Delete(dbTempFolder, true);
			}
			catch (System.IO.DirectoryNotFoundException ex)
			{
				Log.Error(ex);
				Session.Bus.Event<Notifications.Warn>().Raise(string.Format(Properties.Resources.MSExchangeBackupPerformer_CleanupTemporaryBackupFolder_Couldn_t_create_Backup_Local_Copy_at___0___Check_permissions_please__You_can_move_files_manually_from__1_EventMsg, localBackupCopyFolderPath, tempFolderPath));
			}
		}
		/// <summary>
		/// Reports a database whose upload failed: the UploadedFileFailed size, a FileFailed entry,
		/// a log line, DatabaseFailed and, unless cancelled, an error notification.
		/// </summary>
		private void CleanupFailedBackup(ServerDatabase database)
		{
			var warnMessage = string.Format(CantBackupAllDataMessage, database.ServerUnit.Name, database.Name);

			Session.Bus.Event<UploadedFileFailed>().Raise(database.Size);
			// The reported modification time is the later of the full and incremental backup dates
			// from the server.
			var modificationTime = database.FullBackupDateFromServer > database.IncrementalBackupDateFromServer
				? database.FullBackupDateFromServer
				: database.IncrementalBackupDateFromServer;

			var dbPath = database.ServerUnit.Name + "\\" + database.Name;
			Session.Bus.Event<FileFailed>().Raise(FileArgs.Create(dbPath, database.Size, modificationTime, warnMessage));
			Log.Error("An error: {0} happens during backup database {1}. {2}", warnMessage, dbPath, Exception == null ? string.Empty : Exception.ToString());

			var errorMessage = Exception != null ? Exception.Message : string.Empty;
			// After a user cancel the DatabaseFailed text says the backup was cancelled instead of
			// giving the error.
			warnMessage = Session.IsUserCanceled ? Properties.Resources.BackupCancelled : errorMessage;
			Session.Bus.Event<DatabaseFailed>().Raise(database.Name, string.Format(Properties.Resources.MSExchangeBackupPerformer_CleanupFailedBackup__0__Database_backup_failed___1_EventMsg, BackupOptionDescription.Get(Session.BackupOption), warnMessage));

			if (!Session.IsUserCanceled && !string.IsNullOrEmpty(errorMessage))
			{
				Session.Bus.Event<Notifications.Error>().Raise(errorMessage);
			}
		}
		/// <summary>
		/// Reports databases selected for backup that are not in the online list, matching database
		/// IDs without regard to case. Example: selected "A", "B", "C" and online "a", "C" leaves
		/// only "B", which gets an error notification, a DatabaseBackupStarted with size 0 and a
		/// DatabaseUnavailable event.
		/// </summary>
		private void CheckOfflineDatabases(IEnumerable<ServerDatabase> databases)
		{
			var onlineDbIds = new HashSet<string>(databases.Select(d => d.DatabaseID), StringComparer.OrdinalIgnoreCase);

			// Selected IDs go through a case-insensitive set first, so an ID listed twice is
			// reported once; each ID is then mapped back to the first known database name with
			// that ID.
			var absentDbNames = new HashSet<string>(_allKnownDatabases.Where(d => d.SelectedForBackup).Select(d => d.DatabaseID), StringComparer.OrdinalIgnoreCase)
				.ToArray()
				.Where(item => !onlineDbIds.Contains(item))
				.Select(offlineId => _allKnownDatabases.Where(db => string.Compare(db.DatabaseID, offlineId, StringComparison.OrdinalIgnoreCase) == 0).Select(db => db.Name).FirstOrDefault())
				.ToArray();

			if (!absentDbNames.Any()) return;
			var dbNames = String.Join(", ", absentDbNames);
			Session.Bus.Event<Notifications.Error>().Raise(string.Format(Properties.Resources.MSExchangeBackupPerformer_CheckOfflineDatabases_Following_databases_are_not_available___0_, dbNames));
			foreach (var dbName in absentDbNames)
			{
				Session.Bus.Event<DatabaseBackupStarted>().Raise(dbName, 0);
				Session.Bus.Event<DatabaseUnavailable>().Raise(dbName);
			}

		}
		/// <summary>
		/// Looks up, in the recovery store for this machine, the cloud folder matching the pending
		/// folder, and returns the names of files already there along with their data units through
		/// the out list. An empty result comes back when the system, database or folder cannot be
		/// found.
		/// </summary>
		private IEnumerable<string> GetAlreadyUploadedFiles(string pendingFolder, ServerDatabase database, out List<DataUnit> alreadyUploadedDataUnits)
		{
			var alreadyUploadedFileNames = Enumerable.Empty<string>();

			alreadyUploadedDataUnits = new List<DataUnit>();

			// Refreshes the recovery data first, with a 10-second timeout and 3 attempts passed
			// in, so the lookup sees recent uploads.
			RecoveryService.TryRefresh(Session.Account, TimeSpan.FromSeconds(10), 3);
			var machineName = Environment.MachineName;
			var rootRecovery = new RecoveryStore(null).GetSystems(null).FirstOrDefault(sys =>
				sys.Name.Equals(machineName, StringComparison.OrdinalIgnoreCase));
			if (rootRecovery == null)
			{
				Log.Warn("Couldn't find recovery system [{0}]", machineName);
				return Enumerable.Empty<string>();
			}

			var sqlRecovery = rootRecovery.Children(true, null).FirstOrDefault(db =>
				db.Name.Equals(database.Name, StringComparison.OrdinalIgnoreCase));

			if (sqlRecovery == null)
			{
				return alreadyUploadedFileNames;
			}

			// A pending folder whose name contains "_FULL" is a child of the database; any other
			// is taken as an incremental folder inside its parent full folder, which is looked up
			// first.
			if (Path.GetFileName(pendingFolder).Contains("_FULL"))
			{
				var serverFolder = sqlRecovery.Children(true, null).FirstOrDefault(db =>
				db.Name.Equals(Path.GetFileName(pendingFolder), StringComparison.OrdinalIgnoreCase));

				if (serverFolder == null)
				{
					return alreadyUploadedFileNames;
				}

				alreadyUploadedDataUnits.AddRange(serverFolder.Children(false, null));
				// The names are a deferred query over Children, so it is enumerated again whenever
				// the caller reads it.
				alreadyUploadedFileNames = serverFolder.Children(false, null).Select(d => Path.GetFileName(d.Name));
			}
			else
			{
				var fullBackupFolderName = Directory.GetParent(pendingFolder).Name;
				var sqlServerRecovery = sqlRecovery.Children(true, null).FirstOrDefault(db =>
					db.Name.Equals(fullBackupFolderName, StringComparison.OrdinalIgnoreCase));

				if (sqlServerRecovery == null)
				{
					return alreadyUploadedFileNames;
				}

				var serverFolder = sqlServerRecovery.Children(true, null).FirstOrDefault(db =>
					db.Name.Equals(Path.GetFileName(pendingFolder), StringComparison.OrdinalIgnoreCase));
				if (serverFolder == null)
				{
					return alreadyUploadedFileNames;
				}
				// Takes its units from the incremental folder, the same folder that supplies the
				// names on the next line.
				alreadyUploadedDataUnits.AddRange(serverFolder.Children(false, null));
				alreadyUploadedFileNames = serverFolder.Children(false, null).Select(d => Path.GetFileName(d.Name));
			}
			return alreadyUploadedFileNames;
		}
		/// <summary>
		/// Reports a missing or invalid temp folder both as a notification and as a FileFailed
		/// entry for the database.
		/// </summary>
		private void LogEmptyTempFolder(ExchangeDatabase database)
		{
			Session.Bus.Event<Notifications.Error>().Raise(Properties.Resources.TempFolder_NotSetOrInvalid);
			Session.Bus.Event<FileFailed>().Raise(FileArgs.Create(
				database.ServerUnit.Name + "\\" + database.Name,
				database.Size,
				database.ModificationTime,
				Properties.Resources.TempFolder_NotSetOrInvalid));
		}
		/// <summary>
		/// Raises the run's summary: the count is every known database selected for backup,
		/// including offline ones, while the size is the online databases' sizes plus the bytes
		/// still pending. Example: online 5 GB and 3 GB, 1 GB pending and three selected gives 3
		/// files and 9 GB.
		/// </summary>
		private void CalculateFilesSummary(IList<ExchangeDatabase> databases, Dictionary<string, CountSize> filesWaitingForUpload, IEnumerable<ServerDatabase> allKnownDatabases)
		{
			var selectedDbs = allKnownDatabases.Where(db => db.SelectedForBackup);
			var unchanged = default(CountSize);
			// Only the OldBackup schedule fills FilesUnchanged, with the databases that do not
			// need a backup now; otherwise it stays empty.
			if (Session.ScheduleType == ScheduleTypes.OldBackup)
			{
				var filesForBackup = databases.Where(db => !db.IsBackupRequired(Session.BackupType)).ToList();
				var filesWithNoBackupCount = filesForBackup.Count;
				var filesWithNoBackupSize = filesForBackup.Sum(x => x.Size);
				unchanged = new CountSize { Count = filesWithNoBackupCount, Size = filesWithNoBackupSize };
			}
			var fileSize = databases.Sum(x => x.Size) + filesWaitingForUpload.Sum(x => x.Value.Size);
			var fileCount = selectedDbs.Count();
			var backupSummary = NewBackupSummary(fileCount, fileSize);
			backupSummary.FilesUnchanged = unchanged;
			Session.Bus.Event<BackupSummaryEvent>().Raise(backupSummary);
		}
		/// <summary>
		/// EndTime is copied from the session when the summary is built.
		/// </summary>
		private BackupSummary NewBackupSummary(long filesCount, long filesSize)
		{
			return new BackupSummary
			{
				AccountName = Session.Account.Login,
				BackupType = Session.BackupType,
				BackupTypeDescription = BackupOptionDescription.Get(Session.BackupOption),
				StartTime = Session.StartTime,
				EndTime = Session.EndTime,
				FilesTotal = new CountSize { Count = filesCount, Size = filesSize }
			};
		}
		/// <summary>
		/// Called only after a successful resume, and does nothing once the user has cancelled.
		/// </summary>
		private void FinalizeResumedBackup(ExchangeDatabase database, ExchangeBackupManager backupManager, string pendingFolder)
		{
			if (Session.IsUserCanceled) return;

			// Must run before the pending folder is cleared on the next line, because
			// CleanupResumed reads it from the manager.
			CleanupResumed(database, backupManager);
			backupManager.SavePendingFolder(string.Empty);
			backupManager.SetActualDatabaseDates();
			database.FullBackupDateKnown = database.FullBackupDateFromServer;
			database.IncrementalBackupDateKnown = database.IncrementalBackupDateFromServer;
			// The folder name decides which date is saved: "_FULL" saves the full backup date, any
			// other saves the incremental one, and a date still at DateTime.MinValue is not saved.
			var isFullBackup = Path.GetFileName(pendingFolder).Contains("_FULL");
			if (isFullBackup && database.FullBackupDateKnown != DateTime.MinValue)
			{
				backupManager.SaveActualDatabaseBackupDate(true);
			}
			if (!isFullBackup && database.IncrementalBackupDateKnown != DateTime.MinValue)
			{
				backupManager.SaveActualDatabaseBackupDate(false);
			}
		}
		/// <summary>
		/// Fails the database through file, database and notification events and the log, then
		/// stores DateTime.MinValue as its last full backup date.
		/// </summary>
		private void LogCircularLoggingEnabled(ExchangeDatabase database)
		{
			var msg = string.Format(Properties.Resources.MSExchangeBackupPerformer_LogCircularLoggingEnabled_Exchange_database__0___1___has_circular_logging_enabled__This_option_should_be_disabled_in_exchange_management_console_to_perform_incremental_backups_,
				database.ServerUnit.Name,
				database.Name);

			var fileArgs = FileArgs.Create(database.ServerUnit.Name + "\\" + database.Name, database.Size,
				DateTime.Now, msg);
			Session.Bus.Event<FileFailed>().Raise(fileArgs);
			Session.Bus.Event<DatabaseFailed>().Raise(database.Name, msg);
			Session.Bus.Event<Notifications.Error>().Raise(msg);
			Log.Error(msg);

			// This repository gets its own fixed credentials, not the account's Exchange
			// credentials.
			var repository = new ExchangeRepository(Session.Account.Login,
				new WindowsCredentials("guest", "passw"));
			repository.SaveLastFullBackupDate(database, DateTime.MinValue);
		}
		private void LogPreparedFiles(IEnumerable<ExchangeBackupsetFile> files)
		{
			// Logged only when the LogExchangeTempFileExists setting is on.
			if (!Context.I.LogManager.LogSettings.LogExchangeTempFileExists) return;
			foreach (var f in files)
			{
				Log.Info("Exchange backup temp file exists at {0}", f.Path());
			}
		}
		/// <summary>
		/// Only reports; it does not stop the caller, which goes on to read the first file of the
		/// list.
		/// </summary>
		private void LogNoFiles(IEnumerable<ExchangeBackupsetFile> files, ServerDatabase database)
		{
			if (files.Any()) return;
			var errorMessage = string.Format(Properties.Resources.MSExchangeBackupPerformer_LogNoFiles_Error_occured_when_preparing_for_backup_database__0___1_EventMsg,
				database.ServerUnit.Name, database.Name);
			Session.Bus.Event<Notifications.Error>().Raise(errorMessage);
			Log.Error("While running [{0}] backup. Backup manager doesn't return any prepared files. For database {1}\\{2}", Session.BackupType, database.ServerUnit.Name, database.Name);
		}
		/// <summary>
		/// Totals what each database's pending folder still has to upload, under the network
		/// service logon, which ends after every database has been checked.
		/// </summary>
		private Dictionary<string, CountSize> GetFilesWaitingForUploadCount(IEnumerable<ServerDatabase> databases)
		{
			var filesWaitingForUpload = new Dictionary<string, CountSize>();
			var credentials = new WindowsCredentials(Session.Account.ExchangeUser ?? "guest", Session.Account.ExchangePassword);
			var repository = new ExchangeRepository(Session.Account.Login, credentials);
			if (!Session.NetworkManager.IsAsNetworkService())
			{
				Session.NetworkManager.LogonNetworkService();
			}
			foreach (var db in databases)
			{
				CollectFiles(db, repository, filesWaitingForUpload);
			}
			Session.NetworkManager.LogoutNetworkService();
			return filesWaitingForUpload;
		}
		/// <summary>
		/// Adds one entry for a database that has a pending folder; every error is logged and
		/// swallowed, so an unreachable folder leaves that database out of the totals.
		/// </summary>
		private void CollectFiles(ServerDatabase db, ServerRepository repository, Dictionary<string, CountSize> filesWaitingForUpload)
		{
			try
			{
				var pendingFolder = repository.LoadPendingBackupFolder(db);
				if (!string.IsNullOrEmpty(pendingFolder))
				{
					var tempFolderPath = ExchangeBackupManager.GetTempFolderPath(pendingFolder.TrimStart(Path.DirectorySeparatorChar), db);
					IEnumerable<string> files;
					try
					{
						// UNC or non-local paths are mapped to UNC and their share is connected
						// before the folder is read.
						if (tempFolderPath.IsUnc() || !PathUtils.IsLocal(tempFolderPath))
						{
							tempFolderPath = Session.NetworkManager.GetUncFromMappedPath(tempFolderPath);
							Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { tempFolderPath });
						}
					}
					catch (Win32Exception ex)
					{
						Session.Statistics.AddFail(db.Name, string.Format(Properties.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, db.Name, ex.Message));
						// Access errors are recorded in the statistics and rethrown to the outer
						// catch, which only logs them.
						throw;
					}
					catch (UnauthorizedAccessException ex)
					{
						Session.Statistics.AddFail(db.Name, string.Format(Properties.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, db.Name, ex.Message));
						throw;
					}

					// GetFilesWaitingForUpload can also delete cloud units, so working out these
					// totals changes cloud state.
					files = GetFilesWaitingForUpload(pendingFolder, db);
					// Add throws on a database name already present; the outer catch logs it and
					// keeps the first entry.
					filesWaitingForUpload.Add(db.Name, new CountSize
					{
						Count = files.Count(),
						Size = files.Select(f => new FileInfo(f).Length).Sum()
					});
				}
			}
			catch (Exception exception)
			{
				Log.Error(exception, "Couldn't reach temp folder for database {0}", db.Name);
			}
		}
		/// <summary>
		/// Sends the files left in the pending temp folder that the cloud does not have yet, and
		/// returns true only if that upload completed. An empty set throws
		/// MSExchangeBackupInconsistentException, which PrepareFolder handles by starting a full
		/// backup.
		/// </summary>
		private bool UploadPendingFilesFromPreviousBackup(string pendingFolder, ExchangeDatabase database, ExchangeBackupManager backupManager)
		{
			Log.Info("Resuming interrupted upload...");

			// if we are not logged in here Directory.GetFiles(tempFolderPath) will give access denied on shared network folder
			if (!Session.NetworkManager.IsAsNetworkService())
			{
				Session.NetworkManager.LogonNetworkService();
			}

			var uploadPendingResult = false;
			try
			{
				var filesWaitingForUpload = GetFilesWaitingForUpload(pendingFolder, database);
				Log.Debug("There are {0} files waiting to upload", filesWaitingForUpload.Count());
				if (filesWaitingForUpload.Any())
				{
					Session.Bus.Event<Notifications.Info>().Raise(string.Format(Properties.Resources.MSExchangeBackupPerformer_UploadPendingFilesFromPreviousBackup_Resume_uploading_interrupted_previous_backup__0__1_EventMsg, database.ServerUnit.Name, database.Name));
				}
				else
				{
					throw new MSExchangeBackupInconsistentException();
				}
				var fileNames = new List<DataUnit>();
				foreach (string file in filesWaitingForUpload)
				{
					// Each local file is paired with a path of the same name under the pending
					// folder, the location it is uploaded as.
					var origFilePath = Path.Combine(pendingFolder, Path.GetFileName(file));
					var bf = new ExchangeBackupsetFile(file, origFilePath, backupManager.Vss) { BackupOption = BackupOption.IsMSExchange };
					fileNames.Add(bf);
				}

				if (!fileNames.Any())
				{
					Log.Error("While running [{0}] backup. Backup manager doesn't return any prepared files. For database {1}\\{2}", Session.BackupType, database.ServerUnit.Name, database.Name);
				}

				Session.Bus.Event<Notifications.Info>().Raise(Properties.Resources.MSExchangeBackupPerformer_RunBackup_Uploading___EventMsg);

				// A new cloud is created for the resume and disposed once the upload call returns.
				using (var cloud = CreateCloud())
				{
					uploadPendingResult = ProcessBackupsetFiles(database, fileNames, cloud);
				}

				Log.Debug(uploadPendingResult ? "Files successfully uploaded" : "Resumed uploading cancelled again!");

				// A completed, uncancelled resume of a "_FULL" folder records that folder as the
				// last full backup folder.
				if (uploadPendingResult && !Session.IsUserCanceled &&
					Path.GetFileName(pendingFolder).Contains("_FULL"))
				{
					backupManager.SaveLastFullBackupFolder(pendingFolder);
				}
			}
			finally
			{
				// The network service logon ends on every path, including exceptions.
				Session.NetworkManager.LogoutNetworkService();
			}

			return uploadPendingResult;
		}
		/// <summary>
		/// Clears up the temp files of a finished resume: deleted outright, or moved into the local
		/// copy when the latest backup is kept locally. For an incremental folder its parent full
		/// folder is removed afterwards.
		/// </summary>
		private void CleanupResumed(ServerDatabase database, ExchangeBackupManager backupManager)
		{
			var tempFolderPath = ExchangeBackupManager.GetTempFolderPath(
				backupManager.GetPendingBackupFolder().TrimStart(Path.DirectorySeparatorChar), database);

			if (!database.KeepLatestBackupLocal)
			{
				DirectorySafe.Delete(tempFolderPath, true);
				return;
			}

			var localBackupCopyFolderPath = ExchangeBackupManager.GetLocalCopyFolderPath(database.Name, database);
			localBackupCopyFolderPath = Session.NetworkManager.GetUncFromMappedPath(localBackupCopyFolderPath);
			var tempFolderName = Path.GetFileName(tempFolderPath);
			// Only a resumed full backup replaces the existing local copy; an incremental adds to
			// it.
			if (tempFolderName != null && tempFolderName.Contains("_FULL")
				&& Directory.Exists(localBackupCopyFolderPath))
			{
				DirectorySafe.Delete(localBackupCopyFolderPath, true);
			}

			localBackupCopyFolderPath = ExchangeBackupManager.GetLocalCopyFolderPath(tempFolderPath);
			localBackupCopyFolderPath = Session.NetworkManager.GetUncFromMappedPath(localBackupCopyFolderPath);
			if (!Directory.Exists(localBackupCopyFolderPath))
			{
				Directory.CreateDirectory(localBackupCopyFolderPath);
			}

			var tempDirectory = new DirectoryInfo(tempFolderPath);
			if (Directory.Exists(tempFolderPath))
			{
				foreach (var fileInfo in tempDirectory.GetFiles())
				{
					File.Move(fileInfo.FullName, Path.Combine(localBackupCopyFolderPath, fileInfo.Name));
				}
			}

			// An incremental folder's parent is deleted, so its full folder goes too.
			if (!Path.GetFileName(tempFolderPath).Contains("_FULL")
				&& tempDirectory.Parent != null)
				tempFolderPath = tempDirectory.Parent.FullName;

			if (Directory.Exists(tempFolderPath))
				DirectorySafe.Delete(tempFolderPath, true);
		}
		/// <summary>
		/// Stores the file name before raising the events, so later progress events name the file
		/// being prepared.
		/// </summary>
		private void PrepareBackupStarted(object sender, PrepareBackupEventArgs e)
		{
			_fileName = e.FileName;
			Session.Bus.Event<FileStarted>().Raise(e.FileName, e.Size, FileStatus.Preparing);
			Session.Bus.Event<FileStatusChanged>().Raise(e.FileName, FileStatus.Preparing);
		}
		/// <summary>
		/// Builds a manager for one database with the account's Exchange credentials, falling back
		/// to "guest" when no user is set, and wires preparation events to the session bus.
		/// </summary>
		private ExchangeBackupManager NewBackupManager(IVssBackup vss, ServerDatabase database, bool isFullBackup)
		{
			var login = Session.Account.Login;
			var credentials = new WindowsCredentials(Session.Account.ExchangeUser ?? "guest", Session.Account.ExchangePassword);
			var exchangeManager = new ExchangeManager(vss, new ExchangeRepository(login, credentials));
			var manager = new ExchangeBackupManager(Session, database as ExchangeDatabase, exchangeManager, isFullBackup);
			manager.OnPrepareBackupStarted += PrepareBackupStarted;
			// The handler reads _fileName when it runs, so progress goes to the file most recently
			// reported by PrepareBackupStarted.
			manager.OnPreparingBackupProgress += (o, e) =>
			{
				Session.Bus.Event<PreparingBytesProgress>().Raise(_fileName, e.Progress);
			};

			return manager;
		}
		/// <summary>
		/// Returns the full paths of files in the database's local temp folder whose names are not
		/// already in the cloud folder, and deletes cloud units that DeleteProcessor is handed. If
		/// the temp folder is gone, every already-uploaded unit is handed to DeleteProcessor and an
		/// empty array is returned.
		/// </summary>
		private string[] GetFilesWaitingForUpload(string pendingFolder, ServerDatabase database)
		{
			Log.Debug("GetFilesWaitingForUpload started");
			List<DataUnit> alreadyUploadedDataUnits;
			var alreadyUploadedFileNames = GetAlreadyUploadedFiles(pendingFolder, database, out alreadyUploadedDataUnits).ToArray();

			if (Log.IsDebugEnabled)
				Log.Debug("alreadyUploadedFileNames: [{0}]", String.Join(", ", alreadyUploadedFileNames.Select(f => "'" + f + "'")));

			var tempFolderPath = ExchangeBackupManager.GetTempFolderPath(pendingFolder.TrimStart(Path.DirectorySeparatorChar), database);
			tempFolderPath = Session.NetworkManager.GetUncFromMappedPath(tempFolderPath);
			// The path is already mapped to UNC above; a UNC or non-local path also gets its share
			// connected before Directory.Exists.
			if (tempFolderPath.IsUnc() || !PathUtils.IsLocal(tempFolderPath))
			{
				tempFolderPath = Session.NetworkManager.GetUncFromMappedPath(tempFolderPath);
				Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { tempFolderPath });
			}

			if (!Directory.Exists(tempFolderPath))
			{

				Log.Debug("dbTempFolder[{0}] doesn't exist", tempFolderPath);
				var dc = new DeleteProcessor(Environment.MachineName, alreadyUploadedDataUnits.ToArray(), new ProtectRepository(DB.DB.ProtectSync()));
				dc.Delete();
				return Array.Empty<string>();
			}

			var pendingFiles = Directory.GetFiles(tempFolderPath);

			if (Log.IsDebugEnabled)
				Log.Debug("pendingFiles: [{0}]", String.Join(", ", pendingFiles.Select(f => "'" + f + "'")));

			IEqualityComparer<string> fileNameComparer = new FileNameComparer();
			// Compares by file name only, without regard to case, so "X:\tmp\db.log" matches a
			// cloud name "DB.LOG"; Except also drops duplicate paths.
			var filesWaitingForUploadWithPath = pendingFiles.Except(alreadyUploadedFileNames, fileNameComparer).Select(f => f).ToArray();

			if (Log.IsDebugEnabled)
				Log.Debug("filesWaitingForUploadWithPath: [{0}]", String.Join(", ", filesWaitingForUploadWithPath.Select(f => "'" + f + "'")));

			if (alreadyUploadedDataUnits != null)
			{

				var filesToDelete = new List<DataUnit>();
				// Collects each already-uploaded unit whose Name occurs inside any
				// already-uploaded file name; a unit matching several names is added once per
				// match.
				foreach (var backup in alreadyUploadedDataUnits)
				{
					foreach (var fileExcluded in alreadyUploadedFileNames)
					{
						if (fileExcluded.Contains(backup.Name))
						{
							filesToDelete.Add(backup);
						}
					}
				}

				if (Log.IsDebugEnabled)
					Log.Debug("filesToDelete: [{0}]", String.Join(", ", filesToDelete.Select(f => String.Format("'{0}'", f))));

				var dc = new DeleteProcessor(Environment.MachineName, filesToDelete.ToArray(), new ProtectRepository(DB.DB.ProtectSync()));
				dc.Delete();
			}

			return filesWaitingForUploadWithPath;
		}

		/// <summary>
		/// Treats two paths as equal when their file names match without regard to case, whatever
		/// their folders.
		/// </summary>
		public class FileNameComparer : IEqualityComparer<string>
		{
			public bool Equals(string x, string y)
			{
				return Path.GetFileName(x).Equals(Path.GetFileName(y), StringComparison.OrdinalIgnoreCase);
			}
			public int GetHashCode(string obj)
			{
				return Path.GetFileName(obj).GetHashCode();
			}
		}
	}
}
