/*
 * Keeps local copies of baseline files in the account's cache folder and indexes them in the
 * file_cache table by login and original path, so that later backups can diff against them.
 * CreateCache streams a file into a temporary GUID-named file and tracks it in memory.
 * ConfirmCache replaces any older entry for the same path, renames the temp file after the cloud
 * file and inserts a row. TryLoadCachedPath reads that row back and Remove deletes one entry.
 * Cleanup prunes rows whose source is gone or out of scope, and deletes temp files that were never
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.SmartScanner;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.EventBus;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Common;
using DorbeVex.Common.DB;
using DorbeVex.Common.Logging;
using Operations.Logger;
using DorbeVex.ObraLio.Events;
using DorbeVex.ObraLio.Events.FileFolder;
using DorbeVex.ObraLio.Events.Structs;
using DorbeVex.ObraLio.Transfer;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Cache
{
    public class CacheRepository : ICacheRepository
    {
        private static readonly ILog _log = LogManager.GetLog(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly Account _account;
        private readonly IDatabase _db = DB.Config();
        private readonly ProtectHistoryRepository _protectHistoryRepository = new ProtectHistoryRepository();
        /// <summary>
        /// Temp cache files created by CreateCache and not yet moved by ConfirmCache; Cleanup
        /// deletes whatever is left here. It is a plain list with no locking.
        /// </summary>
        private readonly List<string> _currentlyCaching = new List<string>();

        public CacheRepository(Account account)
        {
            Guard.AgainstNull(account, "account");

            this._account = account;
        }

        /// <summary>
        /// On success sets baseline.CachePath to the temp file. If the copy is cancelled or fails,
        /// the partial file is deleted, CachePath is left unchanged and nothing is thrown to the
        /// caller.
        /// </summary>
        public void CreateCache(IStop stop, BackupsetFile baseline, IEventBus eventBus)
        {
            if (stop == null) throw new ArgumentNullException("stop");

            var folder = this._account.Settings.FolderCache;
            var tempPath = Path.Combine(folder, Guid.NewGuid().ToString("N"));

            if (_log.IsInfoEnabled) _log.Info("Copying {0} to {1}", ((DataUnit)baseline).WeakPath, tempPath);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            try
            {
                using (Stream orig = ((DataUnit)baseline).OpenStream())
                using (Stream outStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                {
                    // Copies in 1 MiB chunks, raising BytesRead once per chunk for progress.
                    var buffer = new byte[1024*1024];
                    int read;
                    eventBus.Event<FileStarted>().Raise(new FileParam {path = ((DataUnit)baseline).WeakPath, size = orig.Length});
                    eventBus.Event<FileStatus>().Raise(new FileStat {path = ((DataUnit)baseline).WeakPath, status = Contracts.FileStatus.Read});
                    while ((read = orig.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // The stop check comes after each read and before the write, so a
                        // cancelled copy holds only the chunks already written, and the catch
                        // below deletes them.
                        if (stop.Stopped()) throw new OperationCanceledException();
                        {
                            outStream.Write(buffer, 0, read);
                            eventBus.Event<BytesRead>().Raise(read);
                        }
                    }
                }

                baseline.CachePath = tempPath;
                this._currentlyCaching.Add(tempPath);
            }
            catch (OperationCanceledException)
            {
                RecursiveDelete(tempPath, 5);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                RecursiveDelete(tempPath, 5);
            }
        }

        /// <summary>
        /// Returns false when the temp file is missing. Otherwise it first removes any earlier
        /// cache file and row for the same original path, so a re-cached file replaces its previous
        /// entry.
        /// </summary>
        public bool ConfirmCache(CloudFile cloudFile)
        {
            if (cloudFile == null) throw new ArgumentNullException("cloudFile");
            var baseline = cloudFile.Baseline as BackupsetFile;
            if (baseline == null) throw new ArgumentException("CloudFile has no Backupset related Baseline.");

            if (!File.Exists(baseline.CachePath))
            {
                _log.Error("Error trying to move {0} to file {1}", baseline.CachePath, baseline.WeakPath);
                return false;
            }

            this.Remove(baseline.WeakPath);
            var folder = this._account.Settings.FolderCache;
            // The final name is the cloud file's name without extension. If the move or the insert
            // throws, the file at finalPath is deleted and false is returned; a temp file that was
            // not moved stays in _currentlyCaching for Cleanup.
            var finalPath = Path.Combine(folder, cloudFile.NameWithoutExtension);

            try
            {
                File.Move(baseline.CachePath, finalPath);
                this._currentlyCaching.Remove(baseline.CachePath);
                this._db.ExecuteNonQuery(@"
insert into file_cache (login, filepath, cachepath, cloudpk) values (@p0,@p1,@p2,@p3)", this._account.Login, ((DataUnit)baseline).WeakPath, finalPath, cloudFile.ID);
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                RecursiveDelete(finalPath, 5);
                return false;
            }
        }

        public void Remove(string originalFilePath)
        {
            // An empty string also throws ArgumentNullException.
            if (string.IsNullOrEmpty(originalFilePath)) throw new ArgumentNullException("originalFilePath");

            var cachePath = this._db.ExecuteScalar<string>(@"
select cachepath from file_cache where login = @p0 and filepath = @p1", this._account.Login, originalFilePath);
            if (!string.IsNullOrEmpty(cachePath))
            {
                // Two delete attempts are made, then every row for this login and path is removed.
                RecursiveDelete(cachePath, 2);
                RemoveFromDatabase(this._account.Login, new[] { originalFilePath });
            }
        }

        public bool TryLoadCachedPath(string baselinePath, out string cachedPath, out string cloudPk)
        {
            var row = this._db.ExecuteQueryOne(@"
select cf.cachepath, cf.cloudpk
from file_cache as cf
where cf.login = @p0 and cf.filepath = @p1", this._account.Login, baselinePath);

            // Both outputs are set before the null check, so they hold empty strings when false is
            // returned.
            cachedPath = string.Empty;
            cloudPk = string.Empty;

            if (row == null)
            {
                return false;
            }

            cachedPath = row["cachepath"].ToString();
            cloudPk = row["cloudpk"].ToString();

            return true;
        }

        /// <summary>
        /// Sorts rows into toRemove, for originals that no longer exist, and toKeepInKb, for files
        /// still on disk but outside both the backupset and the download scan scope. Both kinds
        /// lose their cache file and row; only toRemove is also removed from protect history.
        /// </summary>
        public void Cleanup()
        {
            _log.Info("Cleaning up file cache.");
            var settingsRepo = new ScanSettingsRepository(this._account, this._db);
            var downloadScan = settingsRepo.Load();
            var backupset = new BackupsetRepository().LoadBackupset(this._account.Login, BackupOption.Recursive);
            List<string> toRemove = new List<string>();
            var toKeepInKb = new List<string>();
            foreach (DatabaseRow row in this._db.ExecuteQuery(@" select login, filepath, cachepath from file_cache where login = @p0", this._account.Login))
            {
                var filepath = row["filepath"].ToString();
                var cachepath = row["cachepath"].ToString();

                var remove = false;
                if (!File.Exists(filepath))
                {
                    _log.Warn("File cache error. The original file is no longer there : {0}", cachepath);
                    // A missing original that is still in the backupset on a non-local path keeps
                    // its file and row, as the log says a download will restore it.
                    if (backupset != null && backupset.Contains(filepath) && !PathUtils.IsLocal(filepath))
                    {
                        _log.Warn("File is remotely mapped. Downloading file will solve things up : {0}", cachepath);
                        continue;
                    }
                    _log.Info("Removing the cached file : {0}", cachepath);
                    toRemove.Add(filepath);
                    remove = true;
                }
                else if (backupset != null && !backupset.Contains(filepath))
                {
                    // A missing download scan counts as out of scope.
                    if (downloadScan == null || !downloadScan.IsFileInScope(filepath))
                    {
                        _log.Info("File has been removed from the backupset and is not in the download filters : {0}", cachepath);
                        toKeepInKb.Add(filepath);
                        remove = true;
                    }
                }

                if (remove)
                {
                    RecursiveDelete(cachepath, 2);
                }
            }
            toKeepInKb.AddRange(toRemove);
            RemoveFromDatabase(this._account.Login, toKeepInKb.ToArray());

            this._protectHistoryRepository.Remove(toRemove.ToArray());

            // Runs after all rows are handled and deletes temp files from CreateCache calls this
            // instance never confirmed.
            foreach (var path in this._currentlyCaching)
            {
                _log.Info("Removing the cached file : {0}", path);
                RecursiveDelete(path, 2);
            }
            this._currentlyCaching.Clear();
        }

        /// <summary>
        /// Does nothing for a null or empty array. Otherwise it prepares one delete statement on a
        /// new connection and runs it once per path inside the ExecuteInBulk scope.
        /// </summary>
        private void RemoveFromDatabase(string login, string[] paths)
        {
            if (paths != null && paths.Length  > 0)
            {
                using (var conn = this._db.GetNewConnection())
                using (this._db.ExecuteInBulk(conn))
                using (var stmt = conn.CreateCommand())
                {
                    stmt.CommandText = @"delete from file_cache where login = @p0 and filepath = @p1";
                    stmt.Prepare();

                    foreach (var path in paths)
                    {
                        this._db.ExecuteNonQuery(stmt, login, path);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a single file. A path that is not an existing file returns at once. Otherwise
        /// File.Delete is retried up to maxAttempts times with a 100 ms pause after each failure,
        /// and it gives up silently after the last attempt.
        /// </summary>
        private void RecursiveDelete(string path, int maxAttempts)
        {
            if (!File.Exists(path))
            {
                return;                
            }

            _log.Debug("Removing {0} from cache.", path);
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                break;
            }
        }
    }
}
