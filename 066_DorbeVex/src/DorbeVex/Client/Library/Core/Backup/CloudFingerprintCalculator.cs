/*
 * Decides, for each unit flagged as possibly changed, whether its content really changed. It does
 * this by recomputing the unit's fingerprint and comparing the new hash with the stored one.
 * CalcFingerprint runs a plain sequential loop when the configured hash thread limit is 1;
 * otherwise it queues one long-running task per unit on a scheduler capped at that limit and waits
 * for all of them. Both paths first raise an info event through the throttler, then run
 * HashDataUnit once per unit. HashDataUnit writes its verdict into the unit, and when only the
 * timestamp moved it adds a refreshed fingerprint to the caller's concurrent bag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Threading;
using VALSAFEN.Contracts.CentralManagement;
using DorbeVex.Client.Library.Events.Notifications;
using DorbeVex.Common;
using LimitedConcurrencyLevelTaskScheduler = VALSAFEN.Client.Core.Threading.LimitedConcurrencyLevelTaskScheduler;
using VALSAFEN.Client.Core.Settings;

namespace DorbeVex.Client.Library.Core.Backup
{
    public class CloudFingerprintCalculator : ICloudFingerprintCalculator
    {
        /// <summary>
        /// Computes a fingerprint from a unit and the cloud; if this delegate is null, every unit
        /// is treated as modified.
        /// </summary>
        private readonly Func<DataUnit, ICloud, Fingerprint> _calcFingerprint;
        private readonly ICloud _cloud;
        /// <summary>
        /// The progress event goes through this one-minute throttler rather than straight to the
        /// bus, so the throttler decides how often the event is actually raised.
        /// </summary>
        private readonly ExecutionThrottler _notifyThrottler = new ExecutionThrottler(TimeSpan.FromMinutes(1d), null);

        public CloudFingerprintCalculator(ICloud cloud, Func<DataUnit, ICloud, Fingerprint> calcFingerprint)
        {
            _cloud = cloud;
            _calcFingerprint = calcFingerprint;
        }

        public ExecutionThrottler NotifyThrottler
        {
            get { return _notifyThrottler; }
        }

        public void CalcFingerprint(IReadOnlyCollection<ModifiedUnit> toHashRecalc, ConcurrentBag<Fingerprint> rewriteModifyTimeOnly)
        {
            // Only a limit of exactly 1 takes the sequential path; every other value goes through
            // the limited scheduler.
            if (ApplicationSettings.HashesThreadLimit == 1)
            {
                SingleThreadedFilenameBoundHashCalc(toHashRecalc, rewriteModifyTimeOnly);
            }
            else
            {
                Parallelised_threadLimitedFilenameBoundHashCalc(toHashRecalc, rewriteModifyTimeOnly);
            }
        }

        private void SingleThreadedFilenameBoundHashCalc(IReadOnlyCollection<ModifiedUnit> toHashRecalc, ConcurrentBag<Fingerprint> rewriteModifyTimeOnly)
        {
            NotifyThrottler.Execute(
                () => { _cloud?.Session.Bus.Event<Info>().Raise(VALSAFEN.Client.Core.Properties.Resources.FileBackupPerformer_CalcFingerprints_Calculating_checksums_EventMsg /* calculating checksums*/); }
                , false);

            using (this.Operation(toHashRecalc.Count))
            {
                foreach (ModifiedUnit u in toHashRecalc)
                {
                    HashDataUnit(rewriteModifyTimeOnly, u);
                }
            }
        }

        private void Parallelised_threadLimitedFilenameBoundHashCalc(IReadOnlyCollection<ModifiedUnit> toHashRecalc, ConcurrentBag<Fingerprint> rewriteModifyTimeOnly)
        {
            NotifyThrottler.Execute(
                () => { _cloud?.Session.Bus.Event<Info>().Raise(VALSAFEN.Client.Core.Properties.Resources.FileBackupPerformer_CalcFingerprints_Calculating_checksums_EventMsg /* calculating checksums*/); }
                , false);

            using (Operation op = this.Operation(toHashRecalc.Count))
            {
                int threadLimit = ApplicationSettings.HashesThreadLimit;

                op.Debug("thread_limit={0}", threadLimit);
                // A fresh scheduler is built on each call and caps how many hashing tasks run at
                // once at threadLimit.
                var downloadScheduler = new LimitedConcurrencyLevelTaskScheduler(threadLimit, false);

                var tasks = new List<Task>();
                foreach (ModifiedUnit modifiedUnit in toHashRecalc)
                {
                    // The lambda captures the foreach variable, which is a new variable on each
                    // iteration, so each task hashes its own unit.
                    tasks.Add(Task.Factory.StartNew(() => HashDataUnit(rewriteModifyTimeOnly, modifiedUnit), CancellationToken.None, TaskCreationOptions.LongRunning, downloadScheduler));
                }

                // This blocks until every task has finished, so IsModified and the bag are
                // complete when the method returns; a task that throws surfaces here as an
                // AggregateException.
                Task.WaitAll(tasks.ToArray(), CancellationToken.None);
            }
        }

        private void HashDataUnit(ConcurrentBag<Fingerprint> rewriteModifyTimeOnly, ModifiedUnit modifiedUnit)
        {
            using (this.Operation(0, t: ReportLogModes.OnEntry))
            {
                DataUnit u = modifiedUnit.Unit;
                Fingerprint existingFingerprint = modifiedUnit.Fingerprint;
                Fingerprint calculatedFingerprint = CalcFingerprint(u);

                // Any missing fingerprint counts as a real change. The hash compared is the freshly
                // calculated one against the stored one.
                if (calculatedFingerprint == null || existingFingerprint == null || calculatedFingerprint.Hash != existingFingerprint.Hash)
                {
                    // Returning here leaves the bag untouched, so only units whose content is
                    // unchanged get a timestamp rewrite.
                    modifiedUnit.SetModifiedResults(true);
                    return;
                }

                // For example, a file that was touched but has an equal hash keeps its stored size
                // and hash and takes only the unit's current UTC modification time.
                var updatedTimestampFingerprint = new Fingerprint(u, existingFingerprint.FileSize, existingFingerprint.Hash, u.ModificationTimeUtc());
                // The bag is shared by all parallel tasks, so adding to it needs no extra lock.
                rewriteModifyTimeOnly.Add(updatedTimestampFingerprint);
                modifiedUnit.SetModifiedResults(false);
            }
        }

        public Fingerprint CalcFingerprint(DataUnit dataUnit)
        {
            // A null delegate yields null here, which HashDataUnit counts as a change.
            return _calcFingerprint?.Invoke(dataUnit, _cloud);
        }

        /// <summary>
        /// Pairs a unit with its stored fingerprint; IsModified stays null until HashDataUnit
        /// records a verdict.
        /// </summary>
        public class ModifiedUnit
        {
            private readonly DataUnit _unit;
            private readonly Fingerprint _fingerprint;
            private bool? _isModified;

            public ModifiedUnit(DataUnit unit, Fingerprint fingerprint)
            {
                _unit = unit;
                _fingerprint = fingerprint;
            }

            public DataUnit Unit
            {
                get { return _unit; }
            }

            public Fingerprint Fingerprint
            {
                get { return _fingerprint; }
            }

            public bool? IsModified
            {
                get { return _isModified; }
            }

            private void SetModified(bool? isModified)
            {
                _isModified = isModified;
            }

            /// <summary>
            /// Called from worker tasks, and read by the caller only after CalcFingerprint's wait
            /// completes.
            /// </summary>
            public void SetModifiedResults(bool isModified)
            {
                SetModified(isModified);
            }
        }
    }
}
