/*
 * Drives a backup session as a template. Derived classes supply the items and the units in each
 * item; this base enumerates those units in batches, fingerprints them, keeps only what the
 * metadata cloud does not exclude, checks that for ransomware and uploads it. RunBackup calls the
 * hooks in a fixed order: PreBackupAction, GetItemsToBackup and the summary event, then
 * PrepareFolder, ProcessBackupsetFiles and FinalizeItemBackup for each item, and finally
 * PostBackupAction. User cancellation is checked between steps and batches. Totals for the
 * progress summary are computed on a background task that writes into the shared session
 * statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using Operations;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business;
using DorbeVex.ObraLio.Contracts;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Backup.FileFolder;
using VALSAFEN.Client.Core.Engines.Backup.Ransomware;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web.Impl;
using System.Collections;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Core.Backup;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupPerforming
{
	public abstract class BackupPerformerBase<T> : Logged, IBackupPerformer where T : ContainerDataUnit
	{
		protected Exception Exception;
		/// <summary>
		/// These three limits are passed unchanged to the enumerator's NextFiles on every batch
		/// request.
		/// </summary>
		private readonly int _batchCountThreshold = 1000;
		private readonly long _largeFileThreshold = 1.GB();
		private readonly int _largeFilesPerBatchThreshold = 5;
		protected IBackupSession Session;
		/// <summary>
		/// Keyed by GetName of an item. It holds the file count and size last added to session
		/// statistics for that item, so that a repeat calculation can replace them.
		/// </summary>
		private readonly Dictionary<string, Tuple<long, long>> _backupsetFilesCountAndSize = new Dictionary<string, Tuple<long, long>>();
		private IRansomwareDetector _ransomwareDetector;

		protected BackupPerformerBase(IBackupSession session)
		{
			Session = session.AgainstNull("session");
		}

		protected virtual bool NeedsCalculateTotalFilesCountAndSize
		{
			get { return true; }
		}

		protected virtual bool AddUnchanged { get { return true; } }

		protected virtual bool SkipUploadToCloud { get { return false; } }

		protected virtual string UploadingMessage { get { return Resources.FileBackupPerformer_ProcessBatch_Uploading___EventMsg; } }

		public void RunBackup()
		{
			using (var op = this.Operation())
			{
				PreBackupAction();

				var itemsToBackup = GetItemsToBackup();
				var backupSummary = BuildInitialBackupSummary(itemsToBackup);
				if (backupSummary != null) Session.Bus.Event<BackupSummaryEvent>().Raise(backupSummary);

				// With nothing to back up, the encryption key and ransomware settings are never
				// requested.
				if (itemsToBackup.Count == 0)
				{
					NothingToBackupAction();

					return;
				}

				op.Operation("Requesting for EncKey", () => Session.Account.GetEncKey());
				op.Operation("Requesting for Ransomware Settings", RequestRansomwareSettings);

				using (this.Operation("Backup"))
				{
					foreach (var itemToBackup in itemsToBackup)
					{
						// Snapshot of the failed count before this item. The difference after the
						// item is passed to FinalizeItemBackup; for example, 10 failed after minus
						// 7 before gives 3.
						var failed = Session.Statistics.FailedFilesCount;

						if (Session.IsUserCanceled)
							break;

						var uploaded = false;
						List<DataUnit> files = null;
						// Inside this try, an AbortBackupException stops the whole loop at once
						// without finalizing the current item. Any other exception is logged,
						// stored in Exception (the last one wins) and reported through
						// OnItemProcessingError, and then the loop moves on.
						try
						{
							files = PrepareFolder(itemToBackup);

							if (Session.IsUserCanceled)
								break;

							// A null list skips the item entirely, including FinalizeItemBackup,
							// while an empty list still goes on to processing.
							if (files == null)
								continue;

							if (SkipUploadToCloud)
							{
								Session.Bus.Event<Info>().Raise(Resources.BackupPerformer_SkipUploadToCloud);
								uploaded = true;
							}
							else
							{
								var cloud = CreateCloud();
								using (cloud)
								{
									uploaded = ProcessBackupsetFiles(itemToBackup, files, cloud);
								}
							}
						}
						catch (AbortBackupException) { break; }
						catch (Exception ex)
						{
							op.Error(ex, "While running [{0}] backup.", Session.BackupType);
							Exception = ex;
							OnItemProcessingError(itemToBackup, ex);
						}

						// Also runs after a failure, as long as PrepareFolder returned a list;
						// uploaded is then false unless it was already set.
						if (files != null)
						{
							var failedDuringCurrentDbBackup = Session.Statistics.FailedFilesCount - failed;
							FinalizeItemBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup);
						}
					}
				}

                // Also runs after a cancellation, since cancellation only breaks out of the loop.
                op.Operation("Running post-backup actions...", () => PostBackupAction(itemsToBackup));
            }
        }

		protected virtual BackupSummary BuildInitialBackupSummary(IList<T> itemsToBackup)
		{
			var backupSummary = new BackupSummary
			{
				AccountName = Session.Account.Login,
				BackupType = Session.BackupType,
				BackupTypeDescription = BackupOptionDescription.Get(Session.BackupOption),
				StartTime = Session.StartTime,
				EndTime = Session.EndTime
			};

			return backupSummary;
		}

		protected virtual string GetName(T itemToBackup)
		{
			return itemToBackup.Path();
		}
	 
		protected virtual void NothingToBackupAction(){}

		protected virtual void FinalizeItemBackup(bool uploaded, IEnumerable<DataUnit> files, T itemToBackup, long failedDuringCurrentDbBackup) { }

		protected abstract IList<T> GetItemsToBackup();

		protected abstract List<DataUnit> PrepareFolder(T itemToBackup);

		protected virtual void OnItemProcessingError(T itemToBackup, Exception ex)
		{
			var fileArgs = FileArgs.FromUnit(itemToBackup, ex.Message);
			Session.Bus.Event<FileFailed>().Raise(fileArgs);
			Session.Bus.Event<Error>().Raise(ex.FriendlyMessage());
		}

		protected virtual void PreBackupAction(){}

		protected virtual void PostBackupAction(IList<T> itemsToBackup){}

		protected virtual ICloud CreateCloud()
		{
			return CloudFactories.Create(Session, new MetaDataCloud(Session, Cache.Empty));
		}

		protected virtual bool ProcessBackupsetFiles(T itemToBackup, List<DataUnit> backupsetUnits,
			ICloud cloud, IBackupSession session = null, IBackupsetFilter filter = null)
		{
			if (session == null)
				session = Session; // so derived performers can provide their own session

			if (filter == null)
				filter = new NullBackupFilter();

			var enumerator = CreateFileEnumerator(backupsetUnits, filter);
			// Totals are skipped when a derived class turns them off or the session is a reupload.
			// The calculation is started without being awaited, so batches begin before the totals
			// are known.
			if (NeedsCalculateTotalFilesCountAndSize &&
				session.BackupOption.HasFlag(BackupOption.IsReupload) == false)
			{
				CalculateTotalFilesCountAndSizeAsync(enumerator, itemToBackup);
			}

			var messageForUser = filter.Description();
			if (!string.IsNullOrEmpty(messageForUser))
				Session.Bus.Event<Info>().Raise(messageForUser);

			var fileErrorHandler = new FileErrorHandler(Session.Bus);

			IEnumerable<IReadOnlyCollection<DataUnit>> GetNextFiles()
			{
				return enumerator.NextFiles(_batchCountThreshold, _largeFileThreshold, _largeFilesPerBatchThreshold, null, fileErrorHandler);
			}

			fileErrorHandler.FileError += FileErrorHandlerOnFileError;
			try
			{
				// Returns false as soon as cancellation is seen before or after a batch, and true
				// once the enumerator yields no more batches. RunBackup passes this result on as
				// the uploaded flag.
				foreach (var batch in GetNextFiles())
				{
					if (Session.IsUserCanceled)
						return false;

					ProcessBatch(cloud, batch);

					if (Session.IsUserCanceled)
						return false;
				}
			}
			finally
			{
				fileErrorHandler.FileError -= FileErrorHandlerOnFileError;
			}

			return true;
		}

		protected virtual IFileEnumerator CreateFileEnumerator(IReadOnlyCollection<DataUnit> backupsetUnits,
			IBackupsetFilter filter)
		{
			return new FileEnumerator(backupsetUnits, filter, Session.Bus);
		}

		protected virtual void FileErrorHandlerOnFileError(object sender, FileErrorArgs fileErrorArgs) { }

		private void RequestRansomwareSettings()
		{
			InfiniscaleServer ransomwareWebServer =
				new InfiniscaleServer(Session.Account.Credentials);

			// The token is read and refreshed through the global account rather than
			// Session.Account, and the request is made with no cancellation.
			string TokenGetter() => Global.Account.AuthToken;
			void TokenUpdater() => Global.Account.RefreshInformation();

			RansomwareSettings ransomwareSettings =
				ransomwareWebServer.GetRansomwareSettings(TokenGetter, TokenUpdater,
					default(CancellationToken));

			_ransomwareDetector = new RansomwareDetector(ransomwareSettings);
		}

		private void ProcessBatch(ICloud cloud, IReadOnlyCollection<DataUnit> batch, IBackupSession session = null)
		{
			using (this.Operation())
			{
				if (session == null)
					session = Session; // so derived performers can provide their own session

				var fingerprintCalculator = new CloudFingerprintCalculator(cloud, CalcFingerprint);
				// Only the units returned by Exclude go on to the ransomware check and upload;
				// AddUnchanged is passed through to Exclude.
				var unknownUnits = cloud.MetaDataCloud.Exclude(batch, fingerprintCalculator, cloud, AddUnchanged);

				// Detection only raises a FileWarning and a Warn for each flagged unit; flagged
				// units stay in the upload batch.
				if (_ransomwareDetector != null)
					DetectRansomware(session, unknownUnits);

				// Units whose Fingerprint is still null are left out of the upload.
				var uploadingBatch = unknownUnits
					.Where(u => u.Fingerprint != null)
					.Select(u => u.Fingerprint)
					.ToArray();

				if (uploadingBatch.Length > 0)
				{
					session.Bus.Event<Info>().Raise(UploadingMessage);
					cloud.ProtectAndWaitForPendingUploads(uploadingBatch);
				}
			}
		}

		private void DetectRansomware(IBackupSession ses, IReadOnlyCollection<DataUnit> unknownUnits)
		{
			// The operation is reported with the unit count, in BeginToSummary mode when
			// LogDetectRansomware is set and in Summary mode otherwise.
			this.Operation(nameof(DetectRansomware),
				() =>
				{
					foreach (var item in unknownUnits)
					{
						if (_ransomwareDetector.IsRansomware(item))
						{
							var fileArg = Args.FileFailed(item,
								Resources.FileBackupPerformer_The_file_ransomware_evtmsg);
							ses.Bus.Event<FileWarning>().Raise(fileArg);

							string msg = Resources.FileBackupPerformer_The_file_ransomware_evtmsg + " - " +
										 item.Path();
							ses.Bus.Event<Warn>().Raise(msg);
						}
					}
				}, unknownUnits.Count,
				Context.I.LogManager.LogSettings.LogDetectRansomware
					? ReportLogModes.BeginToSummary
					: ReportLogModes.Summary);
		}

		public Fingerprint CalcFingerprint(DataUnit dataUnit, ICloud cloud)
		{
			var ses = cloud.Session;
			// A failed computation is raised as a FileFailed event and logged, and null is
			// returned instead of rethrowing, so one bad file does not end the batch.
			try
			{
				dataUnit.Fingerprint = ses.FingerprintCalculator.Compute(dataUnit);
			}
			catch (Exception exc)
			{
				ses.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, exc.Message));
				Log.Error(exc, exc.Message);
				return null;
			}

			return dataUnit.Fingerprint;
		}

		protected void CalculateTotalFilesCountAndSizeAsync(IFileEnumerator enumerator, T itemToBackup)
		{
			Task.Factory.StartNew(() =>
			{
				var fileErrorHandler = new FileErrorHandler(Session.Bus);
				// Only a FileEnumerator can compute totals; with any other enumerator the task
				// does nothing.
				if (enumerator is FileEnumerator fileEnumerator)
				{
					fileErrorHandler.FileError += FileErrorHandlerOnFileError;
					fileEnumerator.CalculateTotal(fileErrorHandler);
					fileErrorHandler.FileError -= FileErrorHandlerOnFileError;
					try
					{
						LocalizationManager.SetAppCultureToCurrentThread();

						var name = GetName(itemToBackup);
						// Replacing the earlier contribution keeps the totals right when an item
						// is calculated again. For example, 10 files of 500 bytes followed by 12
						// files of 600 bytes subtracts 10 and 500, then adds 12 and 600. The count
						// includes files that failed to enumerate.
						if (_backupsetFilesCountAndSize.ContainsKey(name))
						{
							Session.Statistics.BackupsetFilesCount -= _backupsetFilesCountAndSize[name].Item1;
							Session.Statistics.BackupsetFilesSize -= _backupsetFilesCountAndSize[name].Item2;
						}

						_backupsetFilesCountAndSize[name] =
							new Tuple<long, long>(fileEnumerator.TotalCount + fileEnumerator.TotalFailedCount,
								fileEnumerator.TotalSize);

						Session.Statistics.BackupsetFilesCount += _backupsetFilesCountAndSize[name].Item1;
						Session.Statistics.BackupsetFilesSize += _backupsetFilesCountAndSize[name].Item2;
						Session.Bus.Event<BackupSummaryEvent>().Raise(Session.GetSummary());
					}
					catch (Exception ex)
					{
						// Errors raised after the totals are computed are only logged.
						Log.Error(ex);
					}
				}
			});
		}
	}
}
