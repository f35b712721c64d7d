/*
 * Tracks one MidaBex backup job for one account and reports how it ended. The constructor builds a
 * private event bus and hands it to both a statistics object and a central-management sender. When
 * the job ends, BackupCompleted turns the job status into a cancellation, a failure exception or
 * success. It raises a 100% progress event on success, then raises a BackupCompleted event,
 * releases the sender and sets IsCompleted. Dispose also releases the sender, and both paths share
 * one locked helper.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.CM;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Properties;
using Operations;

using System;

namespace VALSAFEN.Client.Core.Engines.Backup.MidaBex
{
    public class MidaBexJobWatcher : IDisposable
    {
        protected readonly MidaBexBackupStatistics Statistics;
        private readonly string _username;
        private readonly object _sync = new object();

        private CentralManagementBackupEventSender _communicator;

        public MidaBexJobWatcher(MidaBexJob job, Account account)
        {
            Job = job.AgainstNull(nameof(job));
            account.AgainstNull(nameof(account));
            _username = account.Login;
            // A new bus per watcher; the statistics and the sender below are both given this same
            // instance.
            EventBus = new EventBus(null);
            Statistics = new MidaBexBackupStatistics(EventBus);
            _communicator = new CentralManagementBackupEventSender(account, Statistics, EventBus);
        }

        public IEventBus EventBus { get; }
        public MidaBexJob Job { get; }
        public bool IsCompleted { get; private set; }

        public void BackupCompleted()
        {
            string failedMessage = null;

            // Aborting and Aborted mark the statistics cancelled and carry no exception. Init
            // through Completedqueued are normal and leave the message null. Any status not listed
            // here becomes "Unknown status".
            switch (Job.Status)
            {
                case MidaBexJobStatus.Aborting:
                case MidaBexJobStatus.Aborted:
                    Statistics.SetCancelled();
                    break;
                case MidaBexJobStatus.Failed:
                    failedMessage = "Backup Job Failed";
                    break;
                case MidaBexJobStatus.Failedqueued:
                    failedMessage = "Backup Job Failed and Queued";
                    break;
                case MidaBexJobStatus.Deleted:
                    failedMessage = "Backup Job Deleted";
                    break;
                case MidaBexJobStatus.Expired:
                    failedMessage = "Backup Job Expired";
                    break;
                case MidaBexJobStatus.Disabled:
                    failedMessage = "Backup Job Disabled";
                    break;
                case MidaBexJobStatus.Init:
                case MidaBexJobStatus.Initialized:
                case MidaBexJobStatus.Queued:
                case MidaBexJobStatus.Running:
                case MidaBexJobStatus.Completed:
                case MidaBexJobStatus.Completedqueued:
                    break;
                default:
                    failedMessage = "Unknown status";
                    break;
            }

            // A null message means success or cancellation, so no exception is attached to the
            // completion event.
            var failedException = string.IsNullOrEmpty(failedMessage) ? null : new Exception(failedMessage);

            // Full progress is reported only when there is no failure and the statistics do not
            // show a cancel.
            if (failedException == null && !Statistics.IsBackupCanceled)
            {
                EventBus.Event<ProgressPercent>().Raise(100);
            }

            // The status appears as both its number and its name, with the volumes and image names
            // each joined by ", ".
            var statusMessage = string.Format(Resources.MidaBexJobWatcher_BackupCompleted_Job_status___0____1____Volumes___2___ImageNames___3_,
               (int)Job.Status,
               Job.Status.Name(),
               string.Join(", ", Job.Volumes),
               string.Join(", ", Job.ImageNames));

            EventBus.Event<BackupCompleted>().Raise(new BackupCompletedArgs(_username, Job.BackupType, statusMessage, failedException));

            // The sender is released before IsCompleted becomes true.
            DisposeCommunicator();

            IsCompleted = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is ignored here. Subclasses may override this method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            DisposeCommunicator();
        }

        /// <summary>
        /// The lock and the null assignment let BackupCompleted and Dispose both call this, and the
        /// sender is disposed at most once.
        /// </summary>
        private void DisposeCommunicator()
        {
            lock (_sync)
            {
                if (_communicator != null)
                {
                    _communicator.Dispose();
                    _communicator = null;
                }
            }
        }
    }
}
