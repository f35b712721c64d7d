/*
 * Decides which data units of a backup run still need uploading. Exclude compares each unit with
 * its stored fingerprint, skips units whose recorded modification time matches or that fall under
 * the retention policy, and passes new or changed units to a fingerprint calculator; it keeps only
 * the units the calculator reports as modified, then writes the new fingerprints and raises
 * summary events. ProtectByHash sends fingerprints to the backup server in batches, and
 * ProtectByHashInternal maps each reply back to its fingerprint by index. It also updates the
 * cache with baseline data, records answered files in the protect repository and returns the
 * fingerprints still needing a backup. Both paths check the shared cancellation and return partial
 * results once it reports canceled.
 */
using Operations;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Contracts.BackupServer.RDSS;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.FileFolderPolicy;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Settings;

namespace DorbeVex.Client.Library.Core.Backup {
    using ICache = VALSAFEN.Client.Core.Engines.Backup.Caching.ICache;
    using BackupOption = VALSAFEN.Client.Core.Engines.Domain.BackupOption;

    /// <summary>
    /// Keeps only the session, cache and cancellation handed in at construction, plus a batch size;
    /// Exclude and ProtectByHash share these and keep no other state between calls.
    /// </summary>
    public class MetaDataCloud : Logged, IMetaDataCloud {
        private readonly ICache cache;
        private readonly ICancellation cancellation;
        private readonly IBackupSession session;
        /// <summary>
        /// Read once per instance. ProtectByHash compares the running batch count to it for
        /// equality, so a zero or negative value never matches and every fingerprint ends up in the
        /// single trailing batch.
        /// </summary>
        private readonly int confirmBatchSize = ApplicationSettings.GetConfirmBatchSize();
        public MetaDataCloud(IBackupSession session, ICache cache, ICancellation cancellation = null) {
            this.session = Guard.AgainstNull(session, nameof(session));
            this.cache = Guard.AgainstNull(cache, nameof(cache));
            // A null cancellation falls back to the session's user cancellation, so Cancellation
            // is never null when the session provides one.
            this.cancellation = cancellation ?? session.UserCancellation;
        }

        public ICache Cache => cache;
        public ICancellation Cancellation => cancellation;
        public IBackupSession Session => session;

        /// <summary>
        /// Retention applies only when the Auto flag is set and the TimeBased flag is clear. For
        /// example, Auto alone gives true, while Auto combined with TimeBased gives false.
        /// </summary>
        private static bool IsRetentionPolicyEnabled(BackupOption backupOption) {
            if (((int)backupOption & (int)BackupOption.Auto) == (int)BackupOption.Auto
                && ((int)backupOption & (int)BackupOption.TimeBased) != (int)BackupOption.TimeBased
            ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The age must be strictly greater than the limit. With 30 days, a unit last modified 31
        /// days ago returns true, and one modified exactly 30 days ago returns false. Disabled
        /// retention or null days always returns false.
        /// </summary>
        private static bool IsUnderRetentionPolicy(DataUnit dataUnit, bool retentionPolicyEnabled,
            int? retentionPolicyInDays
        ) {
            if (!retentionPolicyEnabled || retentionPolicyInDays == null) {
                return false;
            }

            var age = DateTime.UtcNow - dataUnit.ModificationTimeUtc();
            if (age <= TimeSpan.FromDays(retentionPolicyInDays.Value)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the units that must be backed up. Every other unit is passed to cloud.Skip and
        /// counted. addUnchanged controls only whether the FilesUnchanged summary event is raised.
        /// </summary>
        public IReadOnlyCollection<DataUnit> Exclude(
            IReadOnlyCollection<DataUnit> units,
            ICloudFingerprintCalculator cloudFingerprintCalculator,
            ICloud cloud,
            bool addUnchanged = true
        ) {
            Guard.AgainstNull(units, nameof(units));
            // Read once per call. It chooses between ReadWithCache and Read for every unit in this
            // pass.
            var cloudCache = ApplicationSettings.UseCacheOnCloudExclude;
            using (var operation = this.Operation(units.Count, nameof(Exclude))) {
                var protectedUnits = new List<DataUnit>();
                var modifiedUnits = new List<CloudFingerprintCalculator.ModifiedUnit>();
                // count and size total the skipped units. count2 and size2 total the units found
                // under the retention policy.
                var count = 0L;
                var size = 0L;
                var count2 = 0L;
                var size2 = 0L;
                var fingerprints = new ConcurrentBag<Fingerprint>();
                var resetUnchangedPolicyPathList = new List<string>();
                var protectRepository = cloud.Session.ProtectRepository;

                // Used both for units whose dates match and for units the calculator reports as
                // unmodified. Each call updates the running totals, tells the cloud to skip the
                // unit and raises a per-file FileUnchanged event.
                void SkipUnit(DataUnit skippedUnit) {
                    count++;
                    size += skippedUnit.Size;
                    cloud.Skip(skippedUnit, false);
                    Session.Bus.Event<FileUnchanged>()
                        .Raise(skippedUnit.ProtectPath(), skippedUnit.Size, skippedUnit.ModificationTime);
                }

                using (this.Operation($"Reading fingerprints {(cloudCache ? "with cache" : string.Empty)}",
                           units.Count)) {
                    // The reader stays open for the whole loop and is disposed before any
                    // fingerprints are calculated or written.
                    using (var reader = protectRepository.OpenFingerprintReader()) {
                        foreach (DataUnit unit in units) {
                            // On cancellation the units collected so far are returned at once. No
                            // fingerprints are written and no summary events are raised.
                            if (Cancellation.IsCanceled()) {
                                return protectedUnits;
                            }

                            // Units flagged for deletion bypass the stored-fingerprint lookup and
                            // are always returned. The calculator, if given, still sees each one
                            // individually.
                            if (((int)unit.BackupOption & (int)BackupOption.Delete) == (int)BackupOption.Delete
                            ) {
                                cloudFingerprintCalculator?.CalcFingerprint(unit);
                                protectedUnits.Add(unit);
                                continue;
                            }

                            Fingerprint fingerprint =
                                cloudCache ? reader.ReadWithCache(unit) : reader.Read(unit);
                            // A missing stored fingerprint marks the unit as new. FileUploaded
                            // events built later read this flag.
                            unit.IsNew = fingerprint == null;
                            var protectUnit = true;

                            // The account settings are read again for every unit inside the loop.
                            var retentionPolicyEnabled = Session.Account.Settings.FileFolderRemoveUnchangedEnabled;
                            var retentionPolicyInDays = Session.Account.Settings.RemoveUnchangedFilesAfterDays;
                            // The retention check comes before any fingerprint comparison. A unit
                            // under retention keeps protectUnit true, so it is also passed to
                            // SkipUnit and counted in both totals.
                            if (IsRetentionPolicyEnabled(Session.BackupOption) &&
                                IsUnderRetentionPolicy(unit, retentionPolicyEnabled, retentionPolicyInDays)) {
                                unit.IsUnderRetentionPolicy = true;
                                count2++;
                                size2 += unit.Size;
                            } else if (fingerprint == null || fingerprint.ModifyDateUtc == default(DateTime)) {
                                modifiedUnits.Add(new CloudFingerprintCalculator.ModifiedUnit(unit, null));
                                protectUnit = false;
                            } else if (fingerprint.ModifyDateUtc != unit.ModificationTimeUtc()) {
                                modifiedUnits.Add(new CloudFingerprintCalculator.ModifiedUnit(unit, fingerprint));
                                resetUnchangedPolicyPathList.Add(fingerprint.Path);
                                protectUnit = false;
                            }

                            if (protectUnit) {
                                SkipUnit(unit);
                            }
                        }
                    }
                }

                // The calculator is optional. A unit whose IsModified is still null afterwards
                // counts as unmodified, because GetValueOrDefault yields false, and is skipped.
                if (modifiedUnits.Any()) {
                    if (cloudFingerprintCalculator != null) {
                        cloudFingerprintCalculator.CalcFingerprint(modifiedUnits, fingerprints);
                    }

                    foreach (CloudFingerprintCalculator.ModifiedUnit modifiedUnit1 in modifiedUnits) {
                        var valueOrDefault = modifiedUnit1.IsModified.GetValueOrDefault();
                        if (valueOrDefault) {
                            protectedUnits.Add(modifiedUnit1.Unit);
                            continue;
                        }

                        SkipUnit(modifiedUnit1.Unit);
                    }
                }

                // The bag is filled only by the calculator. All of its fingerprints are written in
                // a single call through a writer opened just for this step.
                if (fingerprints.Any()) {
                    operation.Operation("Writing in fingerprint database",
                        () => {
                            using (IFingerprintWriter writer = protectRepository.OpenFingerprintWriter()) {
                                writer.Write(fingerprints.ToArray());
                            }
                        }, fingerprints.Count);
                }

                // Only paths whose stored date differed from the unit's date are reset, and all of
                // them are passed in one call.
                if (resetUnchangedPolicyPathList.Any()) {
                    operation.Operation("Update retention policy collection for changed items",
                        () => {
                            FileFolderRetentionPolicy.ResetRemoveUnchangedPolicy(resetUnchangedPolicyPathList);
                        }, resetUnchangedPolicyPathList.Count);
                }

                // Raised only when something was skipped. The FilesProcessed event carries the
                // paths of the returned units together with the total size of the skipped ones.
                if (count > 0L) {
                    if (addUnchanged) {
                        Session.Bus.Event<FilesUnchanged>().Raise(count, size);
                    }
                    IEnumerable<string> paths = protectedUnits.Select((DataUnit x) => x.Path());
                    Session.Bus.Event<FilesProcessed>().Raise(paths, size);
                }

                // Reported separately, even though these units are already included in the skipped
                // totals.
                if (count2 > 0L) {
                    Session.Bus.Event<FilesUnderRetentionPolicy>().Raise(count2, size2);
                }

                return protectedUnits;
            }
        }
        /// <summary>
        /// Check files in cloud, by checking hash for the remote files.
        ///
        /// Files fingerprints passed to the following method to request the status of the files.
        /// see ProtectByHashInternal.
        /// </summary>
        /// <param name="fingerprints"></param>
        /// <returns>List of fingerprints, which have to be backed up - because they are changed, or something went wrong during processing.</returns>
        public IReadOnlyCollection<Fingerprint> ProtectByHash(IReadOnlyCollection<Fingerprint> fingerprints) {
            // Fingerprints are sent in batches of confirmBatchSize. With a size of 100 and 250
            // fingerprints, two full batches go out inside the loop and the remaining 50 go in the
            // final call. Cancellation is checked before each full batch and before the remainder.
            List<Fingerprint> allFingerprintsToBeBackedUp = new List<Fingerprint>();
            List<Fingerprint> list = new List<Fingerprint>();

            // we don't process the whole list, instead send it in chunks.
            foreach (Fingerprint fingerprint in fingerprints) {
                list.Add(fingerprint);

                if (list.Count == confirmBatchSize) {
                    if (Cancellation.IsCanceled()) {
                        return allFingerprintsToBeBackedUp;
                    }

                    IReadOnlyCollection<Fingerprint> fingerprintsToBeBackedup = ProtectByHashInternal(list);
                    allFingerprintsToBeBackedUp.AddRange(fingerprintsToBeBackedup);

                    list = new List<Fingerprint>(); // start a new list - all good, consumed for backup already
                }
            }

            if (Cancellation.IsCanceled()) {
                return allFingerprintsToBeBackedUp;
            }

            if (list.Count > 0) {
                // backup what is left from previous loop.
                IReadOnlyCollection<Fingerprint> gg = ProtectByHashInternal(list);
                allFingerprintsToBeBackedUp.AddRange(gg);
            }

            return allFingerprintsToBeBackedUp;

        }

        /// <summary>
        /// Returns the fingerprints that still need a regular backup. If the call fails or no
        /// fingerprint has a hash, that is the whole batch. Otherwise it is the Error and
        /// InProgress replies plus unanswered entries. ToBeBackedUp and NotChanged replies are
        /// written to the repository and are not returned.
        /// </summary>
        private IReadOnlyCollection<Fingerprint> ProtectByHashInternal(IReadOnlyCollection<Fingerprint> batch) {
            // batch without any hashes cannot be checked by the service
            if (batch.All(nf => string.IsNullOrEmpty(nf.Hash))) {
                return batch;
            }

            // files whose status is known to the server
            var filesToDoBackup = new List<Fingerprint>();
            // files which are to be backed up later.
            var errorFiles = new List<Fingerprint>();

            // prepare request
            var fileInfoList = new List<ProtectByHashFileInfo>();
            // Each request's Index is its position in the request list, so the third fingerprint
            // gets Index 2. Entries are removed as replies arrive, so whatever remains afterwards
            // went unanswered.
            var indexMap = new Dictionary<int, Fingerprint>();
            foreach (Fingerprint nf in batch) {
                var requestFi = CreateProtectByHashFileInfo(nf);
                requestFi.Index = fileInfoList.Count; // simple index to map
                fileInfoList.Add(requestFi);
                indexMap[requestFi.Index] = nf;
            }

            // make the call
            IReadOnlyCollection<ProtectByHashFileInfoResult> responses;
            try {
                responses =
                    this.session.BackupServer.ProtectByHash(fileInfoList, this.session.BackupTerminationToken);
            }
            catch (OperationCanceledException) {
                // Cancellation is rethrown to the caller. Any other failure is logged, and a copy
                // of the whole batch is returned so that all of it is treated as needing backup.
                throw;
            }
            catch (Exception exception) {
                this.Log.Error(exception, "ProtectByHashBatch failed.");
                return batch.ToList();
            }

            long unchangedFileCount = 0;
            long unchangedFileSize = 0;
            long uploadedFileSize = 0;
            Fingerprint lastFingerPrint = null;

            // get a list with changed (to be backed) or exception files
            IReadOnlyCollection<ProtectByHashFileInfoResult> progressResults = responses;
            foreach (ProtectByHashFileInfoResult nf in progressResults) {
                // A reply whose index is unknown is logged and ignored. This includes a duplicate
                // reply for the same index, because its entry was already removed.
                if (!indexMap.TryGetValue(nf.Index, out Fingerprint fingerprint)) {
                    this.Log.Warn("Could not find corresponding file in result set for @index", nf.Index);
                    continue;
                }

                indexMap.Remove(nf.Index); // done with this, so we anticipate only issues with not returned files
                if (Context.I.LogManager.LogSettings.LogProtectBatchByHash)
                    this.Log.Debug("Got {0} status for by-hash protect request for file: {1}", nf.Status,
                        fingerprint.Path.EscapeCharsForFormatting());

                // Error and InProgress go to the returned list. ToBeBackedUp is handled inline,
                // and NotChanged breaks out to the shared code below. Any other status is dropped:
                // its map entry is already gone, so it is neither returned nor recorded.
                switch (nf.Status) {
                    case ProtectByHashFileStatus.Error: // could not perform status check, need to backup.
                        // we do not know what is on server - so need to assume we need to backup.
                        errorFiles.Add(fingerprint);
                        this.Log.Error("Got Error while asking for by-hash backup status: {0}", nf.ErrorMessage);
                        continue;
                    case ProtectByHashFileStatus.InProgress: // running, need to backup.
                        errorFiles.Add(fingerprint);
                        continue;
                    case ProtectByHashFileStatus.ToBeBackedUp:
                        filesToDoBackup.Add(fingerprint);
                        uploadedFileSize += fingerprint.FileSize;
                        UpdateCache(fingerprint, nf);

                        // The upload event reports a local modification time and the unit's IsNew
                        // flag set during Exclude.
                        var args =
                            new FileUploadedArgs(fingerprint.Owner.Path(), fingerprint.FileSize,
                                fingerprint.ModifyDateUtc.ToLocalTime(), 0, fingerprint.IsNew);
                        Session.Bus.Event<FileUploaded>().Raise(args);
                        // Only the last file in reply order is kept. It later drives the single
                        // FileStatusChanged event.
                        lastFingerPrint = fingerprint; // save last fingerprint, because it may need to changed
                        continue;
                    case ProtectByHashFileStatus.NotChanged: // not need to backup - use fingerprint.
                        break;
                    default:
                        continue;
                }

                // nf.Status =  FileStatus.NotChanged
                filesToDoBackup.Add(fingerprint);
                unchangedFileCount++;
                unchangedFileSize += fingerprint.FileSize;

                UpdateCache(fingerprint, nf);

                Session.Bus.Event<FileUnchanged>()
                    .Raise(fingerprint.Owner.Path(), fingerprint.FileSize,
                        fingerprint.ModifyDateUtc.ToLocalTime());
                lastFingerPrint = fingerprint; // save last fingerprint, because it may need to be changed 
            }

            // The event depends on byte totals, not on file counts. A reply containing only
            // zero-length files therefore raises no FilesProcessed event, even though those files
            // are still recorded.
            var totalProcessed = uploadedFileSize + unchangedFileSize;
            if (totalProcessed > 0) {
                var paths2 = filesToDoBackup.Select((Fingerprint x) => x.Path).ToList();
                Session.Bus.Event<FilesProcessed>()
                    .Raise(paths2, totalProcessed);
            }

            if (unchangedFileCount > 0) {
                Session.Bus.Event<FilesUnchanged>().Raise(unchangedFileCount, unchangedFileSize);
            }

            // Only one file gets the Uploaded status, even when several were answered.
            if (lastFingerPrint != null) {
                // if we have at least one uploaded file, update the status in UI
                Session.Bus.Event<FileStatusChanged>()
                    .Raise(lastFingerPrint.Path, FileStatus.Uploaded);
            }

            if (filesToDoBackup.Count > 0) {
                // We will record these, so they will be not processed again, in sub-sequent runs
                // The rest come in a later session, not need to write - because of Delta calculate, delta will redo it with new open file reader.
                Session.ProtectRepository.Write(filesToDoBackup);
            }

            // files not returned by the server still need to be backed up
            if (indexMap.Count > 0) {
                // Unanswered fingerprints are appended after the Error and InProgress ones.
                errorFiles.AddRange(indexMap.Values);
            }

            return errorFiles;
        }

        /// <summary>
        /// The owner is mapped to the server baseline only when both the baseline id and a
        /// non-empty baseline hash came back. Otherwise the cache is left untouched.
        /// </summary>
        private void UpdateCache(Fingerprint fingerprint, ProtectByHashFileInfoResult nf) {
            if (nf.BaselineId.HasValue && !string.IsNullOrEmpty(nf.BaselineHash)) {
                Cache.Map(fingerprint.Owner, nf.BaselineHash, nf.BaselineId.Value);
            }
        }

        /// <summary>
        /// The stored path is split into a file name and a directory using
        /// Alphaleonis.Win32.Filesystem.Path. The session's backup type is converted to the
        /// server's RDSS form.
        /// </summary>
        private ProtectByHashFileInfo CreateProtectByHashFileInfo(Fingerprint fingerprint) {
            var fileName = fingerprint.Path;
            var result = new ProtectByHashFileInfo {
                ClientFileHash = fingerprint.Hash,
                ClientFileMofifyDateUtc = fingerprint.ModifyDateUtc,
                ClientFileSize = fingerprint.FileSize,
                ClientFileName = Alphaleonis.Win32.Filesystem.Path.GetFileName(fileName),
                ClientFolderPath = Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(fileName),
                BackupType = Session.BackupType.ToRDSSBackupType()
            };

            return result;
        }
    }
}
