/*
 * Turns backup lifecycle notifications into central-management events and delivers them from a
 * background thread. A BackupStarted subscription opens a session and reads settings. When sending
 * is enabled with a positive ping interval, it also starts a ping timer and a consumer thread.
 * SendEvent builds each event from the shared statistics and queues it under _locker, and
 * SendEventCore drains that queue through base.SendEvent. Dispose sends the closing event, queues
 * a null stop marker and joins the consumer. _sync serializes start handling with disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using DorbeVex.ObraLio.Contracts;
using Event = VALSAFEN.Contracts.CentralManagement.DataContracts.Event;

namespace VALSAFEN.Client.Core.Engines.Backup.CM
{
	public sealed class CentralManagementBackupEventSender : CentralManagementEventSender, IDisposable
	{
		private readonly VALSAFEN.Client.Core.Engines.Backup.Statistics.IBackupStatistics _statistics;
		private readonly object _locker = new object();
		private readonly object _sync = new object();
		private Guid _backupSessionId;
		/// <summary>
		/// MinValue means no BackupStart has been sent yet, so SendEvent reports no duration.
		/// </summary>
		private DateTime _backupStarted = DateTime.MinValue;
		private bool _disposed;
		/// <summary>
		/// Producer/consumer queue shared with the sending thread; a null entry tells SendEventCore
		/// to stop.
		/// </summary>
		private Queue<Event> _events = new Queue<Event>();
		private VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType _eventBackupType;
		private bool _isScheduled;
		/// <summary>
		/// Volatile because the sending thread clears it on the stop marker while other threads
		/// read and set it.
		/// </summary>
		private volatile bool _isStarted;
		private string _jobName;
		private Thread _sendingThread;
		private VALSAFEN.Contracts.CentralManagement.DataContracts.Settings _settings;
		private System.Threading.Timer _timer;

		public CentralManagementBackupEventSender(Account account,
			VALSAFEN.Client.Core.Engines.Backup.Statistics.IBackupStatistics statistics,
			VALSAFEN.Client.Core.Events.EventBus.IEventBus eventBus)
			: base(account)
		{
			Guard.AgainstNull(statistics, "statistics");
			Guard.AgainstNull(eventBus, "eventBus");
			_statistics = statistics;
			_backupSessionId = Guid.NewGuid();
			eventBus.Event<BackupStarted>().Subscribe(BackupStartedHandler);
		}

		public void Dispose()
		{
			lock (_sync)
			{
				_disposed = true;

				if (_timer != null)
					_timer.Dispose();

				if (_events != null)
				{
					// Later checks overwrite earlier ones, so failure wins over cancel and cancel
					// wins over success.
					var type = EventType.BackupSuccess;
					if (_statistics.IsBackupCanceled)
						type = EventType.BackupCancel;
					if (_statistics.IsBackupFailed)
						type = EventType.BackupFailure;

					SendEvent(type);
				}

				// The stop marker goes in after the final event, so the consumer handles that
				// event before it exits.
				EnqueueEvent(null);

				var sendingThread = _sendingThread;
				if (sendingThread == null)
					return;
				// The join happens inside the _sync lock, so a concurrent BackupStarted waits
				// until the consumer has finished.
				sendingThread.Join();
			}
		}

		private void BackupStartedHandler(BackupStartedArgs backupStartedArgs)
		{
			lock (_sync)
			{
				if (_disposed)
					return;

				// A new BackupStarted while already running closes the previous session with a
				// success event, still carrying that session's id and job name.
				if (_isStarted)
					SendEvent(EventType.BackupSuccess);

				_isScheduled = backupStartedArgs.Type.HasAll(BackupType.Scheduled);
				_eventBackupType = backupStartedArgs.Type.ToEventBackupType();
				// A fresh queue is made only for a first session, so a running consumer keeps
				// waiting on the same instance.
				lock (_locker)
				{
					if (!_isStarted)
						_events = new Queue<Event>();
				}
				// An empty id from the args is replaced with a new one, so every session carries a
				// non-empty BackupId.
				_backupSessionId = backupStartedArgs.BackupSessionId == Guid.Empty ? Guid.NewGuid() : backupStartedArgs.BackupSessionId;
				_jobName = backupStartedArgs.JobName;

				// When already running, the next session is opened reusing the existing timer and
				// thread.
				if (_isStarted)
				{
					SendEvent(EventType.BackupStart);
					return;
				}

				// Null settings leave the sender unstarted, so every later SendEvent is dropped.
				_settings = GetSettings();

				if (_settings == null)
					return;

				var pingInterval = _settings.PingInterval;

				if (Log.IsInfoEnabled)
					Log.Info("DoSendEvents=[{0}], PingInterval=[{1}sec]", _settings.DoSendEvents, pingInterval);

				if (_settings.DoSendEvents)
				{
					if (pingInterval <= 0)
					{
						Log.Warn("PingInterval=[{0}]. Value cannot be 0 or negative. Will not start CM thread.", pingInterval);
						return;
					}

					// PingInterval is in seconds; for example, 30 gives a 30000 ms due time and
					// period, so the first ping comes one interval after start.
					_timer = new System.Threading.Timer(x => SendEvent(EventType.Ping), null, pingInterval * 1000, pingInterval * 1000);
					_sendingThread = new Thread(SendEventCore) { IsBackground = true };
					_sendingThread.Start();
				}

				// This is set even when DoSendEvents is false, but SendEvent still drops events
				// then because it checks DoSendEvents.
				_isStarted = true;
				SendEvent(EventType.BackupStart);
			}
		}

		private void SendEvent(EventType type)
		{
			if (_settings == null || !_settings.DoSendEvents || !_isStarted)
				return;

			var ev = BuildBaseEvent();
			ev.EventType = type;
			ev.IsScheduled = _isScheduled;
			ev.EventBackupType = _eventBackupType;
			ev.BackupId = _backupSessionId.ToString();
			ev.BackupSummary = _statistics.BackupSummary;
			ev.JobName = _jobName;
			ev.Progress = _statistics.ProgressPercent;

			// Duration counts from the last BackupStart; a ping 0.4 s later truncates to 0 and is
			// reported as 1.
			if (_backupStarted != DateTime.MinValue)
			{
				ev.BackupDuration = (long)(ev.ClientDate - _backupStarted).TotalSeconds;

				if (ev.BackupDuration == 0)
					ev.BackupDuration = 1;
			}

			switch (type)
			{
				case EventType.BackupStart:
					// This is set after the duration step, so a start event carries either no
					// duration or the time since the previous start.
					_backupStarted = DateTime.Now;
					break;
				case EventType.BackupSuccess:
				case EventType.Ping:
				case EventType.BackupCancel:
				case EventType.BackupFailure:

					// Database backups report failed plus unavailable databases as error files
					// instead of failed files.
					var dbStats = _statistics as IDatabaseBackupStatistics;
					if (dbStats != null)
					{
						ev.ErrorFilesCount = dbStats.FailedDatabaseCount + dbStats.UnavailableDatabasesCount;
						ev.ErrorFilesSize = _statistics.FailedFilesSize;
					}
					else
					{
						ev.ErrorFilesCount = _statistics.FailedFilesCount;
						ev.ErrorFilesSize = _statistics.FailedFilesSize;
					}

					ev.UploadedFilesCount = _statistics.UploadedFilesCount;
					ev.UploadedFilesSize = _statistics.UploadedFilesSize;
					ev.UnchangedFilesCount = _statistics.UnchangedFilesCount;
					ev.UnchangedFilesSize = _statistics.UnchangedFilesSize;
					ev.TotalFilesCount = _statistics.TotalFilesCount;
					ev.TotalFilesSize = _statistics.TotalFilesSize;
					// This reports up to 100 reason groups from the statistics, each listing at
					// most 1000 affected items.
					ev.FileLevelErrorsDetails = GetCurrentFileLevelErrorDetails();
					ev.FileLevelWarningDetails = GetCurrentFileLevelWarningDetails();

					ev.ModifiedFilesCount = _statistics.ModifiedFilesCount;
					ev.ModifiedFilesSize = _statistics.ModifiedFilesSize;
					break;
				default:
					Log.Warn("Unknown event - [{0}]. Skipping.", type);
					return;
			}

			EnqueueEvent(ev);
		}

		private void SendEventCore()
		{
			while (true)
			{
				Event ev;
				// The wait runs under _locker, but sending happens after the lock is released, so
				// producers are not blocked by base.SendEvent.
				lock (_locker)
				{
					while (_events.Count == 0)
						Monitor.Wait(_locker);

					ev = _events.Dequeue();
				}

				if (ev == null)
				{
					// Clearing this makes later SendEvent calls return before they enqueue
					// anything.
					_isStarted = false;
					break;
				}

				if (_isStarted)
					base.SendEvent(ev);
			}
		}

		private void EnqueueEvent(Event ev)
		{
			if (_events == null)
				return;
			lock (_locker)
			{
				_events.Enqueue(ev);
				// The pulse wakes the consumer blocked in Monitor.Wait; if no thread was started,
				// entries simply stay queued.
				Monitor.Pulse(_locker);
			}
		}

		private VALSAFEN.Contracts.CentralManagement.DataContracts.FileLevelErrorDetails[] GetCurrentFileLevelErrorDetails(int topItems = 1000)
		{
			return ToFileDetails(topItems, _statistics.GetFailedFilesDetails(100)).ToArray();
		}

		private VALSAFEN.Contracts.CentralManagement.DataContracts.FileLevelErrorDetails[] GetCurrentFileLevelWarningDetails(int topItems = 1000)
		{
			return ToFileDetails(topItems, _statistics.GetWarningFilesDetails(100)).ToArray();
		}

		private List<VALSAFEN.Contracts.CentralManagement.DataContracts.FileLevelErrorDetails> ToFileDetails(int topItems, IReadOnlyCollection<
			FailedItemsDetailsWithReason> fileDetails)
		{
			// Each reason group maps to one record tagged with the current session id; the listed
			// items are capped at topItems while TotalItemsAffected keeps the full count.
			return fileDetails.Aggregate(new List<VALSAFEN.Contracts.CentralManagement.DataContracts.FileLevelErrorDetails>(), (result, item) =>
			{
				result.Add(new VALSAFEN.Contracts.CentralManagement.DataContracts.FileLevelErrorDetails
				{
					BackupId = _backupSessionId.ToString(),
					BackupScopeErrorId = item.FailedItemsDetails.BackupScopeErrorId,
					ErrorDescription = item.Reason,
					TopItemsAffected = item.FailedItemsDetails.GetAffectedItems().Take(topItems).ToArray(),
					TotalItemsAffected = item.FailedItemsDetails.Count
				});

				return result;
			});
		}
	}
}
