/*
 * Reuses every handler and counter of MsExchangeBackupStatistics under its own type. Its
 * constructor runs the base parameterless constructor, which subscribes nothing, and then
 * registers the same handlers itself, so each handler is registered once.
 */
using System;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Events;
using VALSAFEN.Client.Core.Logging;
using DorbeVex.Common.Events;

namespace DorbeVex.ObraLio
{
	public class MsSqlBackupStatistics : MsExchangeBackupStatistics
	{
		/// <summary>
		/// A null bus throws before any handler is registered; the DatabaseFailed subscription
		/// binds to this class's override.
		/// </summary>
		public MsSqlBackupStatistics(IEventBus eventBus, bool isCancelled = false)
		{
			if (eventBus == null)
			{
				throw new ArgumentNullException("eventBus");
			}

			isBackupCanceled = isCancelled;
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
			eventBus.Event<BytesToProcess>().Subscribe(BackupStepStartedHandler);
			eventBus.Event<DatabaseUploadStarted>().Subscribe(DatabaseUploadStartedHandler);
			eventBus.Event<DatabaseBackupStarted>().Subscribe(DatabaseBackupStartedHandler);
		}

		/// <summary>
		/// Adds one failed database and the current database's size, then records the fail with its
		/// reason, matching the base accounting.
		/// </summary>
		protected override void DatabaseFailedHandler(string database, string reason)
		{
			failedDatabaseCount++;
			failedDatabaseSize += currentDatabaseSize;
			AddFail(database, reason);
		}
	}
}
