/*
 * Serializes backup-job notifications onto one background thread, so job watchers are created,
 * updated and disposed in the order the notifications arrive. The public Send and TryAdd methods
 * can be called from any thread. Each one checks its input, wraps it in a small private message
 * object and adds it to a blocking queue. The worker thread started in the constructor takes
 * messages one at a time and dispatches them by type. It keeps the watcher dictionary, the account
 * and the wrapper as its own locals, so no other thread touches them. A GetAccountMessage must be
 * queued before any backup-start message, because a start is dropped while no account or wrapper
 * is known.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Operations.Logger;
using DorbeVex;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.Events;
using DorbeVex.ObraLio.MidaBex.ImportClassWrappers;

namespace DorbeVex.ObraLio.MidaBex
{
    internal class MidaBexJobWatchersDispatcher
    {
        private static readonly ILog log = Context.I.LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Unbounded FIFO queue. It is the only state that the calling threads and the worker use
        /// together.
        /// </summary>
        private readonly BlockingCollection<object> _messages = new BlockingCollection<object>();
        private readonly Thread _worker;
        /// <summary>
        /// Invoked only on the worker thread, once per GetAccountMessage, so it can run later than
        /// the Send call that requested it.
        /// </summary>
        private readonly System.Func<Account> _getAccount;

        public MidaBexJobWatchersDispatcher(Func<Account> getAccount)
        {
            _getAccount = getAccount ?? throw new ArgumentNullException(nameof(getAccount));
            // Marked as a background thread so it does not keep the process alive on exit.
            _worker = new Thread(HandleMessages) { IsBackground = true };
            _worker.Start();
        }

        public void SendBackupCompletedJobMessage(string jobId, MidaBexJobStatus jobStatus)
        {
            // Messages without a job id are discarded here and never reach the Guid parsing on the
            // worker.
            if (string.IsNullOrEmpty(jobId)) return;
            _messages.Add(new BackupCompletedJobMessage { JobId = jobId, JobStatus = jobStatus });
        }

        public void SendAddBackupStartedJobMessage(string jobId, string jobDescription)
        {
            if (string.IsNullOrEmpty(jobId)) return;
            _messages.Add(new BackupStartedJobMessage { JobId = jobId, JobDescription = jobDescription });
        }

        public void TryAddImageName(string jobId, string imageName)
        {
            // If either value is null or empty, nothing is queued.
            if (string.IsNullOrEmpty(imageName) || string.IsNullOrEmpty(jobId)) return;
            _messages.Add(new AddImageNameJobMessage { JobId = jobId, ImageName = imageName });
        }

        public void SendGetAccountMessage(MidaBexWrapper midaBexWrapper)
        {
            if (midaBexWrapper == null) return;
            _messages.Add(new GetAccountMessage { MidaBexWrapper = midaBexWrapper });
        }

        public void SendProgressPercentJobMessage(string jobId, int jobProgress)
        {
            if (string.IsNullOrEmpty(jobId)) return;
            _messages.Add(new ProgressPercentJobMessage { JobId = jobId, JobProgress = jobProgress });
        }

        public void SendResetJobWatchersMessage()
        {
            // Carries no data. The worker disposes and forgets every watcher when it reaches this
            // message, after handling any messages queued earlier.
            _messages.Add(new ResetJobWatchersMessage());
        }

        private void HandleMessages()
        {
            // These locals belong to the worker thread alone and persist across loop iterations.
            // The account and wrapper from the latest GetAccountMessage therefore apply to every
            // later start.
            var watchers = new Dictionary<Guid, MidaBexJobWatcher>();
            Account account = null;
            MidaBexWrapper midaBexWrapper = null;

            // A timeout of -1 waits indefinitely, so the thread blocks while the queue is empty
            // instead of spinning.
            while (_messages.TryTake(out var message, -1))
            {
                log.Debug("HandleMessages. message.GetType().Name:", message.GetType().Name);

                // Any handler exception is logged and the loop moves on to the next message. One
                // example is a FormatException from new Guid when a job id is not a GUID string.
                try
                {
                    switch (message)
                    {
                        case BackupCompletedJobMessage backupCompletedJobMessage:
                            BackupCompletedJobMessageHandler(watchers, backupCompletedJobMessage);
                            break;
                        case AddImageNameJobMessage addImageNameJobMessage:
                            AddImageNameJobMessageHandler(addImageNameJobMessage, watchers);
                            break;
                        case GetAccountMessage getAccountMessage:
                            midaBexWrapper = getAccountMessage.MidaBexWrapper;
                            // The account is read again on each GetAccountMessage and replaces the
                            // previous one. A null result causes later starts to be skipped.
                            account = _getAccount();
                            break;
                        case BackupStartedJobMessage backupStartedJobMessage:
                            // Starts that arrive before a usable account and wrapper are
                            // discarded, not deferred.
                            if (account == null || midaBexWrapper == null) break;
                            log.Debug("BackupStarted", backupStartedJobMessage.JobId, backupStartedJobMessage.JobDescription);
                            BackupStartedJobMessageHandler(backupStartedJobMessage, midaBexWrapper, watchers, account);
                            break;
                        case ProgressPercentJobMessage progressPercentJobMessage:
                            ProgressPercentJobMessageHandler(progressPercentJobMessage, watchers);
                            break;
                        case ResetJobWatchersMessage _:
                            // Every watcher is disposed before the dictionary is cleared, so none
                            // is dropped while still undisposed.
                            foreach (var watcher in watchers.Values)
                                watcher.Dispose();
                            watchers.Clear();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        private static void BackupCompletedJobMessageHandler(Dictionary<Guid, MidaBexJobWatcher> watchers, BackupCompletedJobMessage backupCompletedJobMessage)
        {
            // Unknown job ids are ignored. A known watcher receives the final status before
            // completion is signalled.
            if (watchers.TryGetValue(new Guid(backupCompletedJobMessage.JobId), out var watcher))
            {
                watcher.Job.Status = backupCompletedJobMessage.JobStatus;
                BackupCompleted(watcher);
            }
        }

        private static void ProgressPercentJobMessageHandler(ProgressPercentJobMessage progressPercentJobMessage, Dictionary<Guid, MidaBexJobWatcher> watchers)
        {
            var guid = new Guid(progressPercentJobMessage.JobId);
            // Progress for a job with no watcher is dropped, for example progress that arrives
            // before the job's start message or after a reset.
            if (watchers.ContainsKey(guid)) 
				watchers[guid].EventBus.Event<ProgressPercent>().Raise(progressPercentJobMessage.JobProgress);
        }

        private static void AddImageNameJobMessageHandler(AddImageNameJobMessage addImageNameJobMessage, Dictionary<Guid, MidaBexJobWatcher> watchers)
        {
            var jobGuid = new Guid(addImageNameJobMessage.JobId);
            if (!watchers.ContainsKey(jobGuid)) return;
            watchers[jobGuid].Job.AddImageName(addImageNameJobMessage.ImageName);
        }

        private static void BackupStartedJobMessageHandler(BackupStartedJobMessage message, MidaBexWrapper midaBexWrapper, IDictionary<Guid, MidaBexJobWatcher> watchers, Account account)
        {
            var jobGuid = new Guid(message.JobId);
            // A repeated start for the same job is ignored, which keeps the first watcher and its
            // start event.
            if (watchers.ContainsKey(jobGuid)) return;

            // If the wrapper returns null for this id, the job is created with an empty volume
            // list.
            var midaBexBackupJobWrapper = midaBexWrapper.GetBackupJobById(message.JobId);
            var watcher = new MidaBexJobWatcher(
                new MidaBexJob(jobGuid, message.JobDescription, midaBexBackupJobWrapper?.Volumes ?? Array.Empty<string>()),
                account);
            // The watcher is registered before the event is raised, so later messages for this job
            // can find it.
            watchers.Add(jobGuid, watcher);
            watcher.EventBus.Event<BackupStarted>().Raise(new BackupStartedArgs(watcher.Job.BackupType, string.Empty, watcher.Job.Name, jobGuid));
            log.Debug("BackupStartedJobMessageHandler. SpBackupJobId:", message.JobId, "JobDescription:", watcher.Job.Name);
        }

        /// <summary>
        /// Completion is signalled before disposal, so the watcher is still usable when
        /// BackupCompleted runs.
        /// </summary>
        private static void BackupCompleted(MidaBexJobWatcher jobWatcher)
        {
            jobWatcher.BackupCompleted();
            jobWatcher.Dispose();
        }

        /// <summary>
        /// Base class for messages aimed at one job. ResetJobWatchersMessage and GetAccountMessage
        /// do not derive from it.
        /// </summary>
        private abstract class JobMessage
        {
            public string JobId { get; set; }
        }

        private class ResetJobWatchersMessage {}

        private class AddImageNameJobMessage : JobMessage
        {
            public string ImageName { get; set; }
        }

        private class BackupCompletedJobMessage : JobMessage
        {
            public MidaBexJobStatus JobStatus { get; set; }
        }

        private class BackupStartedJobMessage : JobMessage
        {
            public string JobDescription { get; set; }
        }

        private class GetAccountMessage
        {
            public MidaBexWrapper MidaBexWrapper { get; set; }
        }

        private class ProgressPercentJobMessage : JobMessage
        {
            public int JobProgress { get; set; }
        }
    }
}
