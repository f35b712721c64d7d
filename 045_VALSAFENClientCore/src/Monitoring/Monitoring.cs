/*
 * Reports one backup session to a remote monitoring service as a series of events. Start launches
 * a long-running routine that fetches the auth token and the monitoring settings, then sends a
 * start event. After that it sends whatever the queue yields, and a timer adds a ping whenever the
 * interval passes with no other event. StopAsync completes the queue, which ends that loop, and
 * the routine then sends one final event chosen from the backup statistics. The auth token is
 * shared state: the settings lookup sets it, and LogEvent replaces it when the server rejects it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Monitoring
{
    /// <summary>
    /// Logs monitoring events.
    /// </summary>
    public class Monitoring
    {
        /// <summary>
        /// Static, so every instance writes to one logger.
        /// </summary>
        static readonly Operations.Logger.ILog _log = Context.I.LogManager.GetLog<Monitoring>();

        DateTime _startedAt;
        Guid _sessionId;

        /// <summary>
        /// With a capacity of one, a second Add blocks until the routine has taken the pending
        /// event, so pings cannot pile up.
        /// </summary>
        readonly BlockingCollection<EventType> _queue = new BlockingCollection<EventType>(1);
        readonly IInfiniscaleServer _infiniscale;
        readonly IBackupStatistics _statistics;
        readonly CancellationToken _cancel;
        /// <summary>
        /// Shared by the routine, BackupConfigured and LogEvent, and any of them may replace it.
        /// </summary>
        string _token;

        Task _monitoringTask;

        public Monitoring(IInfiniscaleServer infiniscale, IBackupStatistics statistics, CancellationToken cancel)
        {
            // One id per instance, sent as BackupId in every event, so all events of this session
            // carry the same id.
            _sessionId = Guid.NewGuid();
            _statistics = statistics ?? throw new ArgumentNullException(nameof(statistics));
            _cancel = cancel;
            _infiniscale = infiniscale ?? throw new ArgumentNullException(nameof(infiniscale));
        }

        public bool IsScheduled { get; set; }

        public IAppInfo AppInfo { get; set; }

        string ComputerName
        {
            get
            {
                var name = AppInfo?.ComputerName;
                // Falls back to the machine name when AppInfo is unset or its name is blank.
                return string.IsNullOrWhiteSpace(name) ? Environment.MachineName : name;
            }
        }

        string AppVersion => AppInfo?.ProductVersion;

        public void Start(string existingToken)
        {
            // LongRunning gives the routine its own thread, since it blocks on the queue for the
            // whole session. StopAsync needs this to have run so that it has a task to return.
            _monitoringTask = Task.Factory.StartNew(() => DoSendEventsRoutine(existingToken), TaskCreationOptions.LongRunning);
        }

        public Task StopAsync()
        {
            // Lets the loop in DoSendEventsRoutine end once the queue is drained, so the final
            // event is sent before the returned task completes.
            _queue.CompleteAdding();
            return _monitoringTask;
        }

        Tuple<bool, int> GetMonitoringSettings(string existingToken)
        {
            // A null or empty token means a new one is fetched, and the result is stored so later
            // events reuse it. Item1 of the settings is the on/off switch and Item2 is the ping
            // interval in seconds.
            _token = string.IsNullOrEmpty(existingToken) ? _infiniscale.GetAuthToken(CancellationToken.None) : existingToken;
            return _infiniscale.GetMonitoringSettings(_token, ComputerName, CancellationToken.None);
        }

        public void BackupConfigured(string existingToken)
        {
            // Runs apart from the monitoring routine and is not awaited, so any failure is only
            // logged.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (GetMonitoringSettings(existingToken).Item1)
                    {
                        LogEvent(EventType.BackupConfigured);
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn(ex, "Failed to retrieve monitoring settings.");
                }
            });
        }

        void DoSendEventsRoutine(string existingToken)
        {
            _log.Info("Starting monitoring...");

            Tuple<bool, int> settings;
            long waitingPeriod;
            Timer pingTimer;

            try
            {
                // Any failure from here through the start event lands in the catch below and ends
                // the routine without sending anything else.
                settings = GetMonitoringSettings(existingToken);

                if (settings.Item1)
                {
                    _log.Info("Monitoring is turned on. Ping every [{0}] seconds.", settings.Item2);
                    // Set only when monitoring is on. MakeEvent measures BackupDuration from it,
                    // with the same Unspecified kind as ClientDate.
                    _startedAt = DateTime.SpecifyKind(SystemClock.Now, DateTimeKind.Unspecified);

                    _log.Debug("Log event - {0}", EventType.BackupStarted);
                    // Sent directly rather than through LogEvent, so an expired token here is not
                    // retried and monitoring stops.
                    _infiniscale.LogMonitoringEvent(_token, MakeEvent(EventType.BackupStarted), CancellationToken.None);

                    // Item2 is in seconds, so 30 gives a one-shot timer of 30000 ms. The loop
                    // below re-arms it after each event. A ping due after StopAsync or the cancel
                    // is dropped.
                    waitingPeriod = settings.Item2 * 1000;
                    pingTimer = new Timer(_ =>
                    {
                        try
                        {
                            _queue.Add(EventType.Ping, _cancel);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }, null, waitingPeriod, -1);
                }
                else
                {
                    _log.Info("Monitoring is turned off.");
                    return;
                }
            }
            catch (Exception ex)
            {
                _log.Warn(ex, "Failed to start monitoring.");
                return;
            }

            EventType eventType;
            // Returns false once StopAsync has completed adding and the queue is drained.
            while (_queue.TryTake(out eventType, Timeout.Infinite, _cancel))
            {
                LogEvent(eventType);
                // Re-arming after every event measures the ping interval from the last event sent,
                // not from the last ping.
                pingTimer.Change(waitingPeriod, -1);
            }

            // Disposed before the final event so that no ping follows it.
            pingTimer.Dispose();

            // Failure takes precedence over cancellation. With neither flag set, the backup counts
            // as finished.
            eventType = EventType.BackupFinished;
            if (_statistics.IsFailed)
            {
                eventType = EventType.BackupFailed;
            }
            else if (_statistics.IsCanceled)
            {
                eventType = EventType.BackupAborted;
            }
            LogEvent(eventType);
        }

        /// <summary>
        /// Sends one event without throwing. An expired token gets one fresh token and one resend
        /// with a rebuilt event, and every other failure is only logged.
        /// </summary>
        void LogEvent(EventType eventType)
        {
            try
            {
                if (_log.IsDebugEnabled)
                    _log.Debug("Log event - {0}", eventType);
                _infiniscale.LogMonitoringEvent(_token, MakeEvent(eventType), CancellationToken.None);
            }
            catch (InvalidTokenException)
            {
                try
                {
                    _log.Warn("Auth token has expired. Going to ask for new...");
                    _token = _infiniscale.GetAuthToken(CancellationToken.None);
                    _log.Info("Got new token from server");

                    if (_log.IsDebugEnabled)
                        _log.Debug("Log event - {0}", eventType);
                    _infiniscale.LogMonitoringEvent(_token, MakeEvent(eventType), CancellationToken.None);
                }
                catch (Exception ex)
                {
                    _log.Warn(ex, "Failed to send log event even with retry =(");
                }
            }
            catch (Exception ex)
            {
                _log.Warn(ex, "Failed to log monitoring event.");
            }
        }

        Event MakeEvent(EventType eventType)
        {
            // ClientDate is taken on each call, so a resend carries the new time.
            var clientDate = DateTime.SpecifyKind(SystemClock.Now, DateTimeKind.Unspecified);

            var newEvent = new Event
            {
                ClientDate = clientDate,
                SystemName = ComputerName ?? Environment.MachineName,
                EventType = eventType,
                IsScheduled = IsScheduled,
                ClientVersion = AppVersion,
                EventBackupType = EventBackupType.AfterBackup,
                BackupId = _sessionId.ToString(),
                BackupSummary = _statistics.Summary,

                ErrorFilesCount = _statistics.FilesFailed.TotalCount,
                ErrorFilesSize = _statistics.FilesFailed.TotalSize,

                UploadedFilesCount = _statistics.FilesProtected.TotalCount,
                UploadedFilesSize = _statistics.FilesProtected.TotalSize,

                UnchangedFilesCount = _statistics.FilesUnchanged.TotalCount,
                UnchangedFilesSize = _statistics.FilesUnchanged.TotalSize
            };


            // The count is the sum of the three groups, e.g. 2 failed, 5 protected and 3 unchanged
            // give 10. The size, though, comes from TotalSizeProcessed rather than from a sum.
            var totalFilesCount = _statistics.FilesFailed.TotalCount
                                  + _statistics.FilesProtected.TotalCount
                                  + _statistics.FilesUnchanged.TotalCount;

            var totalFilesSize = _statistics.TotalSizeProcessed;

            newEvent.TotalFilesCount = totalFilesCount;
            newEvent.TotalFilesSize = totalFilesSize;
            // _startedAt stays at its default when the routine never started monitoring, as with
            // events from BackupConfigured, and then no duration is computed here.
            if (_startedAt != default(DateTime))
            {
                newEvent.BackupDuration = (long)(newEvent.ClientDate - _startedAt).TotalSeconds;
            }

            // The duration is truncated to whole seconds, so a run of 0.6 s gives 0, which is
            // reported as 1.
            if (newEvent.BackupDuration == 0)
            {
                newEvent.BackupDuration = 1;
            }

            return newEvent;
        }
    }
}
