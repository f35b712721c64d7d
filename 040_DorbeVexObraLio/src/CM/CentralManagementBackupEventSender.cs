/*
 * Reports backup sessions to central management as a stream of Event records. A BackupStarted
 * message on the event bus configures the session. The first time settings allow it, that message
 * also starts a timer that builds a BackupUpdate event every ping interval, plus a background
 * thread that sends queued events. ProcessBackupEvent snapshots the shared statistics into an
 * event and enqueues it, and the worker dequeues and sends under the syncEvents monitor. Dispose
 * queues a final completed, canceled or failed event followed by a null sentinel, then waits for
 * any worker to drain the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Contracts.CentralManagement;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.Client.Library.CM;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.Events;
using DorbeVex.Client.Library.Tools;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.QueuingMessage;
using DorbeVex.Client.Library.Repositories;


namespace DorbeVex.ObraLio.CM
{
    public sealed class CentralManagementBackupEventSender : CentralManagementEventSender, IDisposable
    {
        private readonly IBackupStatistics statistics;
        /// <summary>
        /// syncEvents guards eventsQueue and is the monitor the worker waits on; syncObj serializes
        /// OnBackupStarted with Dispose.
        /// </summary>
        private readonly object syncEvents = new object();
        private readonly object syncObj = new object();
        /// <summary>
        /// Starts as a random id so events have one even before a session id arrives;
        /// OnBackupStarted replaces it.
        /// </summary>
        private Guid backupId;
        private bool disposed;
        private EventBackupType eventBackupType;
        private Queue<Event> eventsQueue = new Queue<Event>();
        private bool isScheduled;
        /// <summary>
        /// MinValue means no BackupStarted event has been built yet, so no duration is reported.
        /// </summary>
        private DateTime lastProgressSend = DateTime.MinValue;
        /// <summary>
        /// Volatile because the worker thread clears it when it reaches the null sentinel while
        /// other threads read it.
        /// </summary>
        private volatile bool started;

        private System.Threading.Timer timer;
        private string jobName;
        private Thread worker;
        private Settings settings;

        public CentralManagementBackupEventSender(Account account, IBackupStatistics statistics, IEventBus eventBus)
            : base(account)
        {
            Guard.AgainstNull(statistics, "statistics");
            Guard.AgainstNull(eventBus, "eventBus");

            this.statistics = statistics;
            backupId = Guid.NewGuid();

            eventBus.Event<BackupStarted>().Subscribe(OnBackupStarted);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Holding syncObj keeps a session from starting while the sender is being torn down;
            // once disposed is set, OnBackupStarted ignores further messages.
            lock (syncObj)
            {
                disposed = true;

                if (timer != null)
                    timer.Dispose();

                if (eventsQueue != null)
                {
                    // Failure takes precedence over cancellation, which takes precedence over
                    // completion, because each later check overwrites the earlier one.
                    EventType lastEventType = EventType.BackupCompleted;
                    if (statistics.IsBackupCanceled)
                        lastEventType = EventType.BackupCanceled;
                    if (statistics.IsBackupFailed)
                        lastEventType = EventType.BackupFailed;
                    ProcessBackupEvent(lastEventType);
                }

                // we should stop sender thread to prevent sending following 'empty' event because of events queue is empty
                EnqueueBackupEvent(null);

                // Join waits until the worker has sent everything queued before the sentinel, so
                // the final event goes out before Dispose returns.
                if (worker != null)
                    worker.Join();
            }
        }

        #endregion

        private void OnBackupStarted(BackupStartedArgs args)
        {
            lock (syncObj)
            {
                if (disposed)
                    return;

                // HasAll requires the Scheduled flag itself to be set.
                isScheduled = args.Type.HasAll(BackupType.Scheduled);
                eventBackupType = args.Type.ToEventBackupType();
                eventsQueue = new Queue<Event>();
                // An empty session id from the publisher is replaced by a fresh Guid so the events
                // of one session still share an id.
                backupId = args.BackupSessionId == Guid.Empty ? Guid.NewGuid() : args.BackupSessionId;
                jobName = args.JobName;

                // A later BackupStarted on an already running sender reuses the existing timer and
                // worker, queueing a BackupCompleted event and then a BackupStarted event instead.
                if (started)
                {
                    ProcessBackupEvent(EventType.BackupCompleted);
                    ProcessBackupEvent(EventType.BackupStarted);
                }
                else
                {
                    settings = GetSettings();

                    // Without settings, started stays false, so the next BackupStarted message
                    // tries again.
                    if (settings == null)
                        return;
                    int pingInterval = settings.PingInterval;
                    Log.Info("DoUpdateEvents={0}, PingInterval={1} seconds", settings.DoSendEvents, pingInterval);

                    if (settings.DoSendEvents)
                    {
                        // A non-positive interval leaves started false and creates neither timer
                        // nor worker, so nothing is sent.
                        if (pingInterval <= 0)
                        {
                            Log.Warn("PingInterval for UpdateBackupEvents cannot be <= 0 seconds, it's = {0}", pingInterval);
                            return; // no timer, no events
                        }
                        // Initialize timer to send periodic BackupInProgress events
                        timer = new System.Threading.Timer(PingCallback, null, pingInterval*1000, pingInterval*1000);

                        // Use background worker to send events from queue
                        worker = new Thread(SendEvents) {IsBackground = true};
                        worker.Start();
                    }
                    // Set even when DoSendEvents is false; ProcessBackupEvent then still returns
                    // early because of that setting.
                    started = true;
                    ProcessBackupEvent(EventType.BackupStarted); // post the first event IMMEDIATELY to CM
                }
            }
        }

        private void ProcessBackupEvent(EventType type)
        {
            // Also runs on timer threads through PingCallback, so this check stops events before
            // configuration and after sending has stopped.
            if (settings == null || !settings.DoSendEvents || !started)
            {
                return;
            }
            Event eventToSend = BuildBaseEvent();
            eventToSend.EventType = type;
            eventToSend.IsScheduled = isScheduled;
            eventToSend.EventBackupType = eventBackupType;
            eventToSend.BackupId = backupId.ToString();
            eventToSend.BackupSummary = statistics.BackupSummary;
            eventToSend.JobName = jobName;
            eventToSend.Progress = statistics.ProgressPercent;
            // Duration counts whole seconds since the most recent BackupStarted event: a start at
            // 10:00:00 and an update at 10:05:00 give 300; anything under one second is raised to
            // 1, so a reported duration is never zero.
            if (lastProgressSend != DateTime.MinValue)
            {
                eventToSend.BackupDuration = (long) (eventToSend.ClientDate - lastProgressSend).TotalSeconds;
                if (eventToSend.BackupDuration == 0)
                {
                    eventToSend.BackupDuration = 1;
                }
            }

            switch (type)
            {
                case EventType.BackupStarted:
                    // Recorded after the duration step, so a BackupStarted event measures from the
                    // previous start, if any.
                    lastProgressSend = DateTime.Now;
                    break;

                case EventType.BackupCompleted:
                case EventType.BackupCanceled:
                case EventType.BackupFailed:
                case EventType.BackupUpdate:
                {
                    var stats = statistics as IDatabaseBackupStatistics;
                    if (stats != null)
                    {
                        // For database backups the error count adds failed and unavailable
                        // databases, for example 2 failed and 1 unavailable give 3; the size still
                        // comes from the failed file size.
                        eventToSend.ErrorFilesCount = stats.FailedDatabaseCount + stats.UnavailableDatabasesCount;
                        eventToSend.ErrorFilesSize = statistics.FailedFilesSize;
                    }
                    else
                    {
                        eventToSend.ErrorFilesCount = statistics.FailedFilesCount;
                        eventToSend.ErrorFilesSize = statistics.FailedFilesSize;
                    }
                    eventToSend.UploadedFilesCount = statistics.UploadedFilesCount;
                    eventToSend.UploadedFilesSize = statistics.UploadedFilesSize;
                    eventToSend.UnchangedFilesCount = statistics.UnchangedFilesCount;
                    eventToSend.UnchangedFilesSize = statistics.UnchangedFilesSize;
                    eventToSend.TotalFilesCount = statistics.TotalFilesCount;
                    eventToSend.TotalFilesSize = statistics.TotalFilesSize;
                    // The argument caps how many affected items each error or warning entry lists.
                    eventToSend.FileLevelErrorsDetails = GetDetailedErrorInformation(1000);
                    eventToSend.FileLevelWarningDetails = GetDetailedWarningInformation(1000);
                    eventToSend.ModifiedFilesCount = statistics.ModifiedFilesCount;
                    eventToSend.ModifiedFilesSize = statistics.ModifiedFilesSize;
                    
                }
                    break;
                // Any other type is logged and never queued.
                default:
                    Log.Warn("[Statistics] Unexpected event type: {0}", type);
                    return;
            }

            EnqueueBackupEvent(eventToSend);
        }

        private void SendEvents()
        {
            while (true)
            {
                Event evt;
                lock (syncEvents)
                {
                    // Waits in a loop so it only dequeues once the queue holds an item; each pulse
                    // from EnqueueBackupEvent wakes it to recheck.
                    while (eventsQueue.Count == 0)
                    {
                        Monitor.Wait(syncEvents);
                    }
                    evt = eventsQueue.Dequeue();
                }
                // The null sentinel from Dispose ends the thread and clears started, so later
                // ProcessBackupEvent calls enqueue nothing.
                if (evt == null)
                {
                    // indicate to main thread that the work is done
                    started = false;
                    return;
                }

                if (started)
                {
                    SendEvent(evt);
                }
            }
        }

        private void EnqueueBackupEvent(Event evt)
        {
            if (eventsQueue == null)
            {
                // Means no activeBackup, no statistics - return
                return;
            }
            lock (syncEvents)
            {
                eventsQueue.Enqueue(evt);
                // Pulse must run while holding syncEvents, which is why enqueueing and signalling
                // share one lock.
                Monitor.Pulse(syncEvents);
            }
        }

        private FileLevelErrorDetails[] GetDetailedErrorInformation(int topErrors)
        {
            var errors = statistics.GetFailedFilesDetails(100);
            return GetTopList(topErrors, errors).ToArray();
        }

        private FileLevelErrorDetails[] GetDetailedWarningInformation(int topWarnings)
        {
            var warnings = statistics.GetWarningFilesDetails(100);
            return GetTopList(topWarnings, warnings).ToArray();
        }

        /// <summary>
        /// Builds one entry per item in collection order. TopItemsAffected keeps at most top items
        /// while TotalItemsAffected keeps the full count, so 1500 affected items with a top of 1000
        /// list 1000 and report 1500.
        /// </summary>
        private List<FileLevelErrorDetails> GetTopList(int top, IReadOnlyCollection<FailedItemsDetailsWithReason> items)
        {
            int myTop = top;
            return items.Aggregate(new List<FileLevelErrorDetails>(), (x, y) =>
            {
                x.Add(new FileLevelErrorDetails
                {
                    BackupId = backupId.ToString(),
                    BackupScopeErrorId = y.FailedItemsDetails.BackupScopeErrorId,
                    ErrorDescription = y.Reason,
                    TopItemsAffected = y.FailedItemsDetails.GetAffectedItems().Take(myTop).ToArray(),
                    TotalItemsAffected = y.FailedItemsDetails.Count
                });

                return x;
            });
        }

        /// <summary>
        /// Runs on a thread-pool thread at each timer tick and snapshots the current statistics
        /// into a BackupUpdate event.
        /// </summary>
        private void PingCallback(object state)
        {
            ProcessBackupEvent(EventType.BackupUpdate);
        }
    }
}
