/*
 * Backs up Exchange databases one at a time. For each database that needs it, a pending folder is
 * purged and the existing backup files are collected and summarised. Retention may run, then every
 * file is uploaded as its own package through an ExchangeCloud. Success marks the backup as
 * succeeded. Failure raises per-file failure events, purges the folder again and raises an Error.
 * The upload outcome comes back partly through bus subscriptions set up in the constructor, so the
 * uploads, uploadFailed and failedUpload fields are shared with those handlers and reset before
 * each database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Delete;
using DorbeVex.Client.Library.Core.Exchange;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Core.USP;
using DorbeVex.Client.Library.EventBus;
using DorbeVex.Client.Library.Logging;
using DorbeVex.Client.Library.Utility;
using DorbeVex.Common;
using DorbeVex.ObraLio.Events;
using DorbeVex.ObraLio.Events.Exch;
using DorbeVex.ObraLio.Events.FileFolder;
using DorbeVex.ObraLio.Events.Structs;
using DorbeVex.ObraLio.Transfer;
using ILog = DorbeVex.Common.Logging.ILog;
using LogManager = DorbeVex.Common.Logging.LogManager;
using VALSAFEN.Client.Core.Engines.Domain;

#pragma warning disable 1591

namespace DorbeVex.ObraLio.Exchange
{
    public class ExchangeBackupPerformer : BackupPerformer
    {
        static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// FileUpload events received from the bus while the current database uploads; replaced
        /// with a new list for each database.
        /// </summary>
        List<FileUpload>       uploads = new List<FileUpload>();
        /// <summary>
        /// The last FileFail seen on the bus. Its path is excluded when per-file failures are
        /// raised after a failed upload.
        /// </summary>
        private FileFail       failedUpload;
        /// <summary>
        /// CREATE_SNAPSHOT only for EXCHANGE or MYSQLDUMP request types. Otherwise it keeps the
        /// enum's default value, which still feeds the summary's BackupType.
        /// </summary>
        readonly BackupOption  backupOption;
        /// <summary>
        /// Set by the FileFailed subscription. Upload treats it as failure even when packaging
        /// reports success.
        /// </summary>
        private  bool          uploadFailed;

        public ExchangeBackupPerformer(Account account, BackupRequest request, IEventBus eventBus) : base(account, request, eventBus)
        {
            ignoreEndTime = true;

            if (Contracts.BackupTypeExtensions.Has(request.BackupType, Contracts.BackupType.EXCHANGE) || Contracts.BackupTypeExtensions.Has(request.BackupType, Contracts.BackupType.MYSQLDUMP))
                backupOption = BackupOption.CREATE_SNAPSHOT;

            // Any FileFailed raised on this bus marks the current database's upload as failed.
            eventBus.Event<FileFailed>().Subscribe(fail =>
            {
                failedUpload = fail;
                uploadFailed = true;
            });

            eventBus.Event<FileUploaded>().Subscribe(FileUploadedHandler);
        }

        /// <summary>
        /// All three arguments must be non-null. An empty database list only raises a Warn and
        /// returns.
        /// </summary>
        public void RunBackup(Batcher batcher, IStop stop, IList<ExchangeDatabase> databases)
        {
            if (batcher == null) throw new ArgumentNullException("batcher");
            if (stop    == null) throw new ArgumentNullException("stop");
            if (databases == null) throw new ArgumentNullException("databases");

            if (databases.Count == 0)
            {
                eventBus.Event<Warn>().Raise("No databases selected for backup.");
                return;
            }

            foreach (ExchangeDatabase database in databases)
            {
                // Per-database state is reset before the stop check, so results from one database
                // never leak into the next.
                uploads = new List<FileUpload>();
                uploadFailed = false;
                failedUpload = default(FileFail);

                if (stop.Stopped())
                    break;

                // Databases whose IsBackupRequired returns false for the request's type are
                // skipped without any events.
                if (!database.IsBackupRequired(request.BackupType))
                    continue;

                bool isFullBackup = database.IsFullBackup();

                // The manager is disposed at the end of each database, including when the loop
                // breaks.
                using (ExchangeBackupManager backupManager = new ExchangeBackupManager(account, database, isFullBackup))
                {
                    string message = string.Format("Performing {0} backup for {1}",
                                                  isFullBackup ? "full" : "incremental",
                                                  database.Name);

                    eventBus.Event<Info>().Raise(message);

                    // A failed purge ends the whole run, not just this database.
                    // PurgePendingFolder has already raised the Warn.
                    if (!PurgePendingFolder(backupManager, database.Name))
                        break;

                    // Only files that exist are counted in the summary and uploaded.
                    var files = backupManager.GetExchangeFiles().Where(s => s.Exists()).ToList();

                    eventBus.Event<Events.BackupSummary>().Raise(NewBackupSummary(files));

                    // A retention error here is reported as an Error event and does not stop the
                    // upload.
                    if (database.CanRetent())
                    {
                        eventBus.Event<Info>().Raise("Processing retention policy.");

                        try
                        {
                            ProcessRetentionPolicy(database);
                        }
                        catch (Exception e)
                        {
                            eventBus.Event<Events.Error>().Raise(string.Format("Retention policy process failed. {0}", e.Message));
                        }
                    }

                    eventBus.Event<Info>().Raise("Uploading now.");

                    // Upload returns false on a stop request or on the first file that fails.
                    var uploaded = Upload(files, new ExchangeCloud(account, backupManager, batcher, eventBus), stop);

                    if (uploaded)
                    {
                        // Marked as succeeded only when every file uploaded and no FileFailed
                        // arrived.
                        backupManager.SetBackupSucceeded();

                        if (database.CanRetent())
                        {
                            eventBus.Event<Info>().Raise("Processing retention policy.");

                            try
                            {
                                ProcessRetentionPolicy(database);
                            }
                            catch (Exception e)
                            {
                                eventBus.Event<Error>().Raise(string.Format("Retention policy process failed. {0}", e.Message));
                            }
                        }
                    }
                    else
                    {
                        string msg = string.Format("Failed to upload {0}.", database.Name);

                        // Every file already reported as uploaded for this database is announced
                        // as UploadedFileFailed with its size.
                        foreach (var fileUpload in uploads)
                        {
                            var f = fileUpload;
                            eventBus.Event<UploadedFileFailed>().Raise(f.file.size);
                        }

                        // Skips the file matching failedUpload's path, ignoring case; a FileFailed
                        // for it already reached the bus. When no failure arrived the path is
                        // null, Equals returns false, and every file is reported.
                        foreach (var exchangeBackupsetFile in files)
                        {
                            if (exchangeBackupsetFile.Path.Equals(failedUpload.path, StringComparison.OrdinalIgnoreCase))
                                continue;

                            eventBus.Event<FileFailed>().Raise(new FileFail(exchangeBackupsetFile.Path,
                                                                            exchangeBackupsetFile.Size,
                                                                            msg));
                        }

                        // Purged again after a failure; the result is not checked here.
                        PurgePendingFolder(backupManager, database.Name);

                        eventBus.Event<Error>().Raise(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes recovery data with a 10-second timeout, then finds the system named after this
        /// machine and, under it, the data unit named after the database. Expired units are
        /// deleted. A missing system or database only logs a warning, and a null result from
        /// GetExpiredData deletes nothing.
        /// </summary>
        void ProcessRetentionPolicy(ExchangeDatabase database)
        {
            RecoveryService.Refresh(account, TimeSpan.FromSeconds(10), false);

            string hostname = Environment.MachineName;

            var systemDataUnit = new RecoveryStore(null).Systems().FirstOrDefault(c => c.Name.Equals(hostname, StringComparison.OrdinalIgnoreCase));

            if (systemDataUnit == null)
            {
                log.Warn("Could not retrieve system with name '{0}'.", hostname);
                return;
            }

            var dataItem = systemDataUnit.Children(true)
                                         .FirstOrDefault(c => c.Name.Equals(database.Name, StringComparison.OrdinalIgnoreCase));

            if (dataItem == null)
            {
                log.Warn("Could not find data source named {0} under system {1}", database.Name, hostname);
                return;
            }

            var policyManager = new RetentionPolicyManager();

            IList<DataUnit> retentionData = policyManager.GetExpiredData(dataItem, database.RetentionPolicyDays);

            if (retentionData != null)
            {
                DeleteProcessor deletion = new DeleteProcessor(retentionData.ToArray());

                deletion.Delete();
            }
        }

        void FileUploadedHandler(FileUpload upload)
        {
            uploads.Add(upload);
        }

        /// <summary>
        /// Each file becomes a single-file package. An empty sequence returns true, and a stop
        /// request returns false before the next file starts.
        /// </summary>
        protected virtual bool Upload(IEnumerable<ExchangeBackupsetFile> files, ExchangeCloud cloud, IStop stop)
        {
            foreach (ExchangeBackupsetFile dataUnit in files)
            {
                if (stop.Stopped())
                    return false;

                var cp = AssemblePackageAndUpload(cloud, new List<DataUnit> {dataUnit}, stop);

                // Both checks are needed: the package may report success while a FileFailed was
                // raised on the bus.
                if (!cp || uploadFailed)
                {
                    eventBus.Event<Warn>().Raise("Uploading failed.");

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Raises Info, then a Warn and false when the manager cannot purge its pending backup
        /// folder.
        /// </summary>
        protected virtual bool PurgePendingFolder(ExchangeBackupManager backupManager, string databaseName)
        {
            eventBus.Event<Info>().Raise(string.Format("Cleaning up old backup files for {0} database.", databaseName));

            bool purged = backupManager.PurgePendingBackupFolder();

            if (!purged)
            {
                eventBus.Event<Warn>().Raise(string.Format("Cannot create clean backup folder for {0} database.", databaseName));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Totals come from the filtered file list, e.g. files of 100 and 250 bytes give
        /// TotalFilesSelected 2 and TotalDataSelected 350.
        /// </summary>
        protected virtual Contracts.BackupSummary NewBackupSummary(List<ExchangeBackupsetFile> files)
        {
            return new Contracts.BackupSummary
            {
                AccountName        = account.Login,
                BackupType         = backupOption.DataType(),
                EndTime            = request.EndTime,
                TotalFilesSelected = files.Count,
                TotalDataSelected  = files.Sum(f => f.Size)
            };
        }
    }
}
