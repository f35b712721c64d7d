using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using Operations.Logger;

namespace VALSAFEN.Plugins.Uploader.Core
{
    /// <summary>
    /// Base of the cloud plug-ins: packs the units to protect with PackageBuilder, uploads the
    /// packages through CloudPackageFactory on up to Account.BackupThreadsLimit tasks and hands
    /// stuck uploads to FailOver.
    /// </summary>
    public abstract class CoreCloud : Logged, ICloud
    {
        /// <summary>
        /// How often running uploads are checked for stuck packages.
        /// </summary>
        private const int FailOverCheckIntervalMs = 1000;

        private readonly ConcurrentQueue<DataUnit> _lockedUnits = new ConcurrentQueue<DataUnit>();

        protected CoreCloud(IBackupSession session, IMetaDataCloud metaDataCloud, ICancellation cancellation)
        {
            Session = Guard.AgainstNull(session, nameof(session));
            MetaDataCloud = Guard.AgainstNull(metaDataCloud, nameof(metaDataCloud));
            // Without its own cancellation the cloud stops with the session.
            Cancellation = cancellation ?? session.SessionCancellation;
        }

        public IBackupSession Session { get; }

        public IMetaDataCloud MetaDataCloud { get; }

        protected ICancellation Cancellation { get; }

        public abstract ICloudPackageBuilder PackageBuilder { get; }

        public abstract ICloudPackageFactory CloudPackageFactory { get; }

        public abstract void WaitForPendingUploads();

        protected abstract void FailOver(bool failOverEnabled, List<UploadPackageTaskData> uploadTasks, Queue<ICloudPackage> notProperlyUploadPackages);

        public bool Protect(IReadOnlyCollection<Fingerprint> fingerprints, bool uploadOnlyUnique = true)
        {
            Guard.AgainstNull(fingerprints, nameof(fingerprints));
            // Content the cloud already holds is matched by hash and not uploaded again.
            var toUpload = uploadOnlyUnique ? MetaDataCloud.ProtectByHash(fingerprints) : fingerprints;
            return UploadPackages(Pack(toUpload.Select(f => f.Owner)).ToArray(), true);
        }

        public bool ProtectAndWaitForPendingUploads(IReadOnlyCollection<Fingerprint> fingerprints)
        {
            var result = Protect(fingerprints);
            WaitForPendingUploads();
            return result;
        }

        public IReadOnlyCollection<DataUnit> GetLockedDataUnits() => _lockedUnits.ToArray();

        public void ClearLockedDataUnits()
        {
            while (_lockedUnits.TryDequeue(out _)) { }
        }

        /// <summary>
        /// The unit is not uploaded; it is only kept in the cache.
        /// </summary>
        public void Skip(DataUnit dataUnit, bool force = false)
        {
            MetaDataCloud.Cache.Keep(dataUnit, force);
        }

        private IEnumerable<ICloudPackage> Pack(IEnumerable<DataUnit> units)
        {
            foreach (var unit in units)
            {
                PackageBuilder.Add(unit);
                var package = PackageBuilder.NextPackage(CloudPackageFactory);
                if (package != null) yield return package;
            }

            var lastPackage = PackageBuilder.LastPackage(CloudPackageFactory);
            if (lastPackage != null) yield return lastPackage;
        }

        /// <summary>
        /// Uploads the packages and waits for them. Returns false when a package was not properly
        /// uploaded; its files are packed again and uploaded once more without failover.
        /// </summary>
        protected bool UploadPackages(IReadOnlyCollection<ICloudPackage> packages, bool failOverEnabled)
        {
            using (var op = this.Operation(nameof(UploadPackages), packages.Count))
            {
                var encKey = Session.Account.GetEncKey();
                var threads = Math.Max(1, Session.Account.BackupThreadsLimit);
                var pending = new Queue<ICloudPackage>(packages);
                var running = new List<UploadPackageTaskData>();
                var notProperlyUploaded = new Queue<ICloudPackage>();

                while ((pending.Count > 0 || running.Count > 0) && !Cancellation.IsCanceled())
                {
                    while (pending.Count > 0 && running.Count < threads)
                    {
                        var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(Session.BackupTerminationToken);
                        running.Add(new UploadPackageTaskData(task => Upload(task, encKey), pending.Dequeue(), cancelSource));
                    }

                    Task.WaitAny(running.Select(t => (Task)t.UploadTask).ToArray(), FailOverCheckIntervalMs);

                    foreach (var done in running.Where(t => t.UploadTask.IsCompleted).ToArray())
                    {
                        running.Remove(done);
                        Collect(done, notProperlyUploaded, op);
                        done.Dispose();
                    }

                    FailOver(failOverEnabled, running, notProperlyUploaded);
                }

                var failed = notProperlyUploaded.SelectMany(p => p.Files).ToArray();
                if (failed.Length == 0) return !Cancellation.IsCanceled();
                if (!failOverEnabled) return false;

                op.Info("{0} file(s) were not properly uploaded and are uploaded again", failed.Length);
                UploadPackages(Pack(failed).ToArray(), false);
                return false;
            }
        }

        private Queue<ICloudPackage> Upload(UploadPackageTaskData task, Client.Core.Secure.IEncKey encKey)
        {
            var result = new Queue<ICloudPackage>();
            task.Package.Upload(encKey, task.CancelSource.Token, task.PauseUploadEvent);
            // Files the server asked for again go into a new package.
            var reupload = task.Package.ReuploadList.Select(f => f.Owner).ToArray();
            if (reupload.Length > 0) result.Enqueue(CloudPackageFactory.New(reupload));
            return result;
        }

        private void Collect(UploadPackageTaskData done, Queue<ICloudPackage> notProperlyUploaded, Operation op)
        {
            if (done.UploadTask.Status == TaskStatus.RanToCompletion)
            {
                foreach (var p in done.UploadTask.Result) notProperlyUploaded.Enqueue(p);
                return;
            }

            if (done.UploadTask.Exception != null) op.Error(done.UploadTask.Exception);
            if (!Session.IsUserCanceled && done.UploadTask.IsFaulted)
            {
                Session.Bus.Event<Error>().Raise(Resources.Cloud_UploadPackages_Backup_can_t_continue_due_to_server_is_too_busy_or_unavailable_EventMdg);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
