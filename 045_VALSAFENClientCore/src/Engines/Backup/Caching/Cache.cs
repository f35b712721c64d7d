/*
 * Keeps per-account local copies of backed-up files so later runs can send deltas against them
 * instead of whole files. Each copy is a row in tbl_cache, keyed by user and original path. Rows
 * are mirrored in two in-memory maps: one by original path, one by content hash. Create builds
 * either a delta against an existing copy or a new baseline copy; both kinds of new files sit in
 * pending sets until Confirm records the baseline or deletes the delta. Keep, Invalidate and Map
 * set each record's Keep flag during a run, and Cleanup then deletes every unkept copy together
 * with its row. The expected order is New or Load, then Create and Confirm per file, the flagging
 * calls, Cleanup, and finally Dispose, which deletes whatever was never confirmed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Alphaleonis.Win32.Filesystem;

using Operations;
using Operations.Logger;

using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedContext.Logging;

using DorbeVex.ObraLio.Contracts;
using DorbeVex.Common;
using Resources = VALSAFEN.Client.Core.Properties.Resources;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public sealed class Cache : Logged, ICache
    {
        private readonly IDatabase _database;
        private readonly ICacheFactory _factory;
        private readonly IEventBus _eventBus;
        /// <summary>
        /// Lock object used around the pending sets and the table writes; Monitor locks are
        /// reentrant, so Confirm can call Insert while already holding it.
        /// </summary>
        private readonly object _candy = new object();
        /// <summary>
        /// Maps a content hash to the stored copy's path, case-insensitively; Insert and Load fill
        /// it, and Map reads it to reuse one copy for another file with the same hash; when two
        /// records share a hash, the later one wins.
        /// </summary>
        private readonly Dictionary<string, string> _cachedFilesByHash = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps an original path to its record; whether a key is present decides if Create may try
        /// a delta for that path.
        /// </summary>
        private readonly Dictionary<string, CacheRecord> _cachedFilesByOriginalPath = new Dictionary<string, CacheRecord>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Baseline files created but not yet confirmed; Dispose deletes whatever is left here,
        /// which is why the field is reassigned and not readonly.
        /// </summary>
        private HashSet<ICacheFile> _cacheFiles = new HashSet<ICacheFile>();
        /// <summary>
        /// Delta files created but not yet confirmed; Confirm deletes each one once its upload is
        /// confirmed.
        /// </summary>
        private HashSet<ICacheFile> _deltaFiles = new HashSet<ICacheFile>();
        /// <summary>
        /// Stored copies pushed out when Insert replaces a path's record; Cleanup deletes them,
        /// unless a kept record still points at the same file.
        /// </summary>
        private readonly HashSet<string> _cleanup = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ICacheParams CacheParams { get; }
        public IDeltaFactoryResolver DeltaFactoryResolver => CacheParams.DeltaFactoryResolver;

        private IFingerprintCalculator FingerprintCalculator => CacheParams.FingerprintCalculator;
        private ICancellation UserCancellation => CacheParams.UserCancellation;
        private IFileRemover FileRemover => CacheParams.FileRemover;
        private string Username => CacheParams.Account.Login;

        /// <summary>
        /// Null object: every member does nothing, and both create methods return null.
        /// </summary>
        public static ICache Empty { get; } = new EmptyCache();

        private Cache(IDatabase database, ICacheParams cacheParams)
        {
            _database = database.AgainstNull(nameof(database));
            CacheParams = cacheParams.AgainstNull(nameof(cacheParams));
            // When no factory is supplied, one is built around this instance, so cache files it
            // creates refer back to this cache.
            _factory = cacheParams.CacheFactory ?? new CacheFactory(this, cacheParams.NetworkManager, cacheParams.FingerprintCalculator,
                cacheParams.Account);
            _eventBus = cacheParams.EventBus ?? new EventBus(null);
        }

        public DataUnit CreateDeltaOrBaseline(DataUnit unit) => Create(unit, false);

        public DataUnit CreateBaseline(DataUnit unit) => Create(unit, true);

        /// <summary>
        /// Decision trace: baselineOnly with an ineligible type gives null; no record and an
        /// ineligible type gives null; no record but an eligible type makes CreateDeltaImpl return
        /// null, so a baseline is made; an existing record always gets a delta attempt, even if the
        /// type is no longer eligible.
        /// </summary>
        private DataUnit Create(DataUnit unit, bool baselineOnly)
        {
            unit.AgainstNull(nameof(unit));

            if (Log.IsDebugEnabled)
            {
                Log.Debug("Cache.Create, path = {0}, baselineOnly = {1}", unit.PathWeak(), baselineOnly);
            }

            // Eligibility only means some delta factory accepts the unit's baseline type; the
            // resolved factory itself is discarded.
            var isEligibleForDelta = DeltaFactoryResolver.TryResolveByBaseLineType(unit, out _);

            if (baselineOnly && !isEligibleForDelta)
            {
                return null;
            }

            if (!_cachedFilesByOriginalPath.ContainsKey(unit.Path()) && !isEligibleForDelta)
            {
                return null;
            }

            if (baselineOnly)
            {
                return CreateBaselineImpl(unit);
            }

            // A null delta, whether from no record, no result or a handled error, falls back to a
            // fresh baseline; a lock error rethrown by HandleDeltaCreationError skips the fallback
            // and leaves Create.
            return CreateDeltaImpl(unit) ?? CreateBaselineImpl(unit);
        }

        /// <summary>
        /// Returns the unit that describes the new baseline copy, or null when the factory
        /// declines, the user cancels, or copying fails.
        /// </summary>
        private DataUnit CreateBaselineImpl(DataUnit unit)
        {
            try
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info("Caching file [{0}]...", unit.Path());
                }

                // The factory can return null for units it will not cache; in that case nothing is
                // tracked and no events are raised.
                var cacheFile = _factory.NewCacheFile(unit);

                if (cacheFile == null)
                {
                    return null;
                }

                //Track new cachefile
                lock (_candy)
                {
                    // Tracked before copying, so a file left behind by a failed or unconfirmed
                    // copy is still deleted by Dispose.
                    _cacheFiles.Add(cacheFile);
                }
                _eventBus.Event<Events.FileFolder.FileStatusChanged>().Raise(unit.Path(), FileStatus.Creating);
                _eventBus.Event<Events.FileFolder.FileStarted>().Raise(unit.Path(), unit.Size, FileStatus.Creating);
                // Must run before CreateCache so the copy is made against a fingerprint that
                // matches the file's current write time.
                UpdateFingerprintIfUnitModified(unit);
                var newUnit = cacheFile.CreateCache(UserCancellation);
                // The new unit takes over the input's IsNew flag, because callers read it from
                // whatever Create returns.
                newUnit.IsNew = unit.IsNew;

                return newUnit;
            }
            catch (OperationCanceledException exc)
            {
                // Cancellation only logs a warning and returns null, with no user-facing
                // notifications.
                Log.Warn(exc.Message);
            }
            catch (Exception exc)
            {
                // Any other failure is turned into a warning notification and a per-file warning,
                // and the method returns null instead of throwing.
                Log.Error(exc, "Failed to create a new cache for [{0}]", unit.Path());
                var eventMsg = string.Format(Resources.Cache_CreateBaselineImpl_Cannot_cache__0__1_EventMsg, unit.Path(), exc.Message);
                _eventBus.Event<Events.Notifications.Warn>().Raise(eventMsg);
                _eventBus.Event<Events.FileFolder.FileWarning>().Raise(Events.FileFolder.FileArgs.FromUnit(unit, eventMsg));
            }

            return null;
        }

        /// <summary>
        /// Recomputes the fingerprint only when the file's last-write time in UTC differs from the
        /// one stored with it; a missing calculator or an empty fingerprint path skips the check,
        /// and any error is logged, leaving the old fingerprint.
        /// </summary>
        private void UpdateFingerprintIfUnitModified(DataUnit unit)
        {
            if (FingerprintCalculator == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(unit.Fingerprint?.Path))
            {
                return;
            }

            try
            {
                var fp = unit.Fingerprint;
                if (File.GetLastWriteTimeUtc(fp.Path) == fp.ModifyDateUtc)
                {
                    return;
                }

                unit.Fingerprint = FingerprintCalculator.Compute(unit);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Failed to checking modify date for [{0}]", unit.Path());
            }
        }

        /// <summary>
        /// Needs an existing record; the cache file is opened over the stored copy and the record's
        /// server key, and the delta is computed against the recorded hash.
        /// </summary>
        private DataUnit CreateDeltaImpl(DataUnit original)
        {
            if (!_cachedFilesByOriginalPath.TryGetValue(original.Path(), out var record))
            {
                return null;
            }

            // The Updating status is raised before the attempt, so it is also seen for files that
            // end up falling back to a baseline.
            _eventBus.Event<Events.FileFolder.FileStatusChanged>().Raise(original.Path(), FileStatus.Updating);

            // Both factory calls sit outside the try, so an exception here is not turned into a
            // warning and leaves Create.
            var cacheFile = _factory.NewCacheFile(original, record.CachedPath, record.ServerPk);
            var deltaFile = _factory.NewDeltaFile(original, record.Sha256, record.ServerPk);

            try
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info("Generating delta for [{0}]...", original.Path());
                }

                var result = deltaFile.CreateDelta(cacheFile);
                if (result != null)
                {
                    result.IsNew = original.IsNew;
                    Log.Info("Ok");
                    // A successful delta marks the record as kept, so the next Cleanup does not
                    // delete the copy it was built from.
                    record.Keep = true;
                    lock (_candy)
                    {
                        // The delta file stays tracked until Confirm deletes it, or until Dispose
                        // does.
                        _deltaFiles.Add(deltaFile);
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                HandleDeltaCreationError(original, e);
            }

            return null;
        }

        /// <summary>
        /// A DeltaGenerationException on a non-temporary unit may really be caused by another
        /// process holding the file, so the file is opened and closed at once to probe it.
        /// </summary>
        private void HandleDeltaCreationError(DataUnit unit, Exception e)
        {
            Log.Error(e, "Failed to generate delta");
            if (e is DeltaGenerationException && !(unit is ITemporary))
            {
                try // checking if unit is locked by process. 
                {
                    using (unit.OpenRead())
                    {
                    }
                }
                catch (System.IO.IOException ioException)
                {
                    if (ioException.FileIsLocked())
                    {
                        // The bare throw rethrows the IOException from the probe, not the delta
                        // error, so a locked file skips the baseline fallback; other IO errors are
                        // ignored.
                        throw;
                    }
                }
            }

            // In every other case the delta error becomes warnings and the method returns, leaving
            // Create free to try a baseline.
            var eventMsg = string.Format(
                Resources.Cache_CreateDeltaImpl_Cannot_generate_delta_for__0__1_EventMsg, unit.Path(), e.Message);
            _eventBus.Event<Events.Notifications.Warn>().Raise(eventMsg);
            _eventBus.Event<Events.FileFolder.FileWarning>().Raise(Events.FileFolder.FileArgs.FromUnit(unit, eventMsg));
        }

        /// <summary>
        /// A container marks every record under it as kept, whatever the type; a single file is
        /// kept when force is set or its type is still eligible for deltas.
        /// </summary>
        public void Keep(DataUnit unit, bool force = false)
        {
            unit.AgainstNull(nameof(unit));
            var unitPath = unit.Path();

            // check if unit is a directory
            if (unit.IsContainer)
            {
                // Normalises to exactly one trailing separator: both C:\Docs and C:\Docs\ become
                // C:\Docs\, which matches C:\Docs\a.txt but not C:\Docs2\a.txt.
                var root = $"{unitPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}";

                // mark records that fall under the directory for keeping
                foreach (var key in _cachedFilesByOriginalPath.Keys.Where(key => key.StartsWith(root)))
                {
                    _cachedFilesByOriginalPath[key].Keep = true;
                    Log.Debug("Keep [{0}]", key);
                }
            }
            else
            {
                if (_cachedFilesByOriginalPath.TryGetValue(unitPath, out var record))
                {
                    // A file whose type is no longer eligible gets Keep=false here, so Cleanup
                    // removes its copy and its row.
                    record.Keep = force || DeltaFactoryResolver.TryResolveByBaseLineType(unit, out _);

                    if (!record.Keep && Log.IsDebugEnabled)
                    {
                        Log.Debug("File {0} is marked as keep=false", unitPath);
                    }
                }
            }
        }

        /// <summary>
        /// Sets Keep=false on the matched records so the next Cleanup deletes their copies and
        /// rows; the folder prefix is formed as in Keep.
        /// </summary>
        public void Invalidate(DataUnit unit)
        {
            unit.AgainstNull(nameof(unit));
            var unitPath = unit.Path();

            // check if unit is a directory
            if (unit.IsContainer)
            {
                var root = $"{unitPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}";

                // mark records that fall under the directory as invalid
                foreach (var key in _cachedFilesByOriginalPath.Keys.Where(key => key.StartsWith(root)))
                {
                    _cachedFilesByOriginalPath[key].Keep = false;
                    Log.Debug("Invalidated [{0}]", key);
                }
            }
            else
            {
                if (_cachedFilesByOriginalPath.TryGetValue(unitPath, out var record))
                {
                    record.Keep = false;
                    Log.Debug("Invalidated [{0}]", unitPath);
                }
            }
        }

        /// <summary>
        /// Live view of the path map's keys, so it changes whenever records are added or forgotten.
        /// </summary>
        public IEnumerable<string> CachedFileNames => _cachedFilesByOriginalPath.Keys;

        /// <summary>
        /// Units that are not IBaseLineCacheFile are ignored; a pending baseline becomes a kept
        /// record, while a pending delta file is deleted.
        /// </summary>
        public void Confirm(DataUnit unit)
        {
            unit.AgainstNull(nameof(unit));
            if (!(unit is IBaseLineCacheFile cacheFile))
            {
                return;
            }

            if (Log.IsInfoEnabled)
            {
                Log.Info("Confirming [{0}]", cacheFile.Path);
            }

            // Without braces, the lock covers the whole if/else-if chain that follows.
            lock (_candy)
            if (_cacheFiles.Contains(cacheFile))
            {
                // The hash comes from the confirmed unit's fingerprint and may be null; Insert
                // then stores the row but does not index it by hash.
                var rec = new CacheRecord
                {
                    OriginalPath = unit.Path(),
                    CachedPath = cacheFile.CachePath,
                    ServerPk = unit.ID,
                    Sha256 = unit.Fingerprint?.Hash,
                    Keep = true
                };

                Insert(rec);
                _cacheFiles.Remove(cacheFile);
            }
            else if (_deltaFiles.Contains(cacheFile))
            {
                FileRemover.DeleteFile(cacheFile.Path);
                _deltaFiles.Remove(cacheFile);
            }

            // Separately from the tracking above, any file flagged IsNeedToDelete is deleted, and
            // a failure there is only logged.
            if (!cacheFile.IsNeedToDelete)
            {
                return;
            }

            //Finally remove temporary file
            try
            {
                FileRemover.DeleteFile(cacheFile.Path);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to delete temporary file [{0}]", cacheFile.Path);
            }
        }

        /// <summary>
        /// Forgets records by exact original path; paths with no record are skipped.
        /// </summary>
        public void ForgetFiles(IReadOnlyCollection<string> localFilePaths)
        {
            if (!localFilePaths.AnySafe())
            {
                return;
            }

            using (this.Operation(localFilePaths.Count, nameof(ForgetFiles)))
            {
                var unitsToDelete = localFilePaths.
                                    Where(item => _cachedFilesByOriginalPath.ContainsKey(item)).
                                    Select(item => _cachedFilesByOriginalPath[item]).ToArray();

                ForgetRecords(unitsToDelete);
            }
        }

        public void ForgetFolders(IReadOnlyCollection<string> localFolderPaths)
        {
            if (!localFolderPaths.AnySafe())
            {
                return;
            }

            using (this.Operation(localFolderPaths.Count, nameof(ForgetFolders)))
            {
                var unitsToDelete = new List<CacheRecord>();

                // Each folder gets one trailing separator before a case-insensitive prefix match;
                // nested folders in the list can add the same record twice, but the second delete
                // affects no rows, so nothing more happens for it.
                foreach (var folderPath in localFolderPaths
                             .Select(item => $"{item.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}"))
                {
                    unitsToDelete.AddRange(_cachedFilesByOriginalPath
                                           .Where(item => item.Key
                                                              .StartsWith(folderPath, StringComparison.OrdinalIgnoreCase)
                                           ).Select(item => item.Value));
                }

                ForgetRecords(unitsToDelete);
            }
        }

        /// <summary>
        /// Removes rows and drops them from the in-memory dictionaries; a stored copy is deleted
        /// only when no remaining record uses it.
        /// </summary>
        private void ForgetRecords(IReadOnlyCollection<CacheRecord> unitsToDelete)
        {
            if (!unitsToDelete.AnySafe())
            {
                return;
            }

            // One connection, one reused command and one transaction serve all items; the commit
            // happens even when some items failed.
            using (var operation = this.Operation(unitsToDelete.Count, nameof(ForgetRecords)))
            {
                using (var connection = _database.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM tbl_cache WHERE tUsername = ? AND tOrgfpath = ?";
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var item in unitsToDelete)
                        {
                            try
                            {
                                operation.Debug("Removing from database=[{0}]", item.OriginalPath);
                                // The cached file is deleted only when a row was actually removed
                                // and no other record uses it; a failure for one item is logged and
                                // the rest still run and commit.
                                if (_database.ExecuteNonQuery(command, Username, item.OriginalPath) > 0)
                                {
                                    _cachedFilesByOriginalPath.Remove(item.OriginalPath);
                                    // Copies can be shared: after Map, two paths may point at one
                                    // file, so the file and its hash entries go only with the last
                                    // record using it.
                                    if (!_cachedFilesByOriginalPath.Values.Any(r => string.Equals(r.CachedPath, item.CachedPath, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // Matching keys are copied to an array first, because
                                        // removing entries while enumerating the dictionary would
                                        // throw.
                                        foreach (var hash in _cachedFilesByHash.Where(p => string.Equals(p.Value, item.CachedPath, StringComparison.OrdinalIgnoreCase)).Select(p => p.Key).ToArray())
                                        {
                                            _cachedFilesByHash.Remove(hash);
                                        }

                                        FileRemover.DeleteFile(item.CachedPath);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                operation.Error(e, "Failed to remove the cache item");
                            }
                        }

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Links a unit to an existing copy with the same hash, so a file with identical content
        /// can get deltas without storing another copy; an unknown hash or an ineligible type does
        /// nothing.
        /// </summary>
        public void Map(DataUnit unit, string hash, long id)
        {
            unit.AgainstNull(nameof(unit));
            hash.AgainstNullOrEmpty(nameof(hash));

            if (!_cachedFilesByHash.TryGetValue(hash, out var cacheFile))
            {
                return;
            }

            if (!DeltaFactoryResolver.TryResolveByBaseLineType(unit, out _))
            {
                return;
            }

            // The new record shares CachedPath with the record that already owns the copy, and is
            // marked kept.
            var rec = new CacheRecord
            {
                CachedPath = cacheFile,
                OriginalPath = unit.Path(),
                Sha256 = hash,
                ServerPk = id,
                Keep = true
            };

            Insert(rec);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Mapped [{hash}] to [{cacheFile}] with ID=[{id}]");
            }
        }

        /// <summary>
        /// Upsert for one user and path: the UPDATE runs first, and the INSERT only when it changed
        /// no rows; the in-memory maps are updated after the commit.
        /// </summary>
        private void Insert(CacheRecord rec)
        {
            lock (_candy)
            {
                using (var conn = _database.NewConnection())
                using (var cmd = conn.CreateCommand())
                {
                    //if the original file is already present in db, perform an update instead of insert
                    cmd.CommandText =
                        "UPDATE tbl_cache SET tCachefpath = ?, numBaselinePkOnServer = ?, sha256hash = ? WHERE tUsername = ? AND tOrgfpath = ?";

                    conn.Open();
                    using (var transaction = conn.BeginTransaction())
                    {
                        if (_database.ExecuteNonQuery(cmd, rec.CachedPath, rec.ServerPk, rec.Sha256, Username, rec.OriginalPath) ==
                            0)
                        {
                            cmd.CommandText =
                                "INSERT INTO tbl_cache (tUsername, tOrgfpath, tCachefpath, numBaselinePkOnServer, sha256hash) VALUES (?, ?, ?, ?, ?)";
                            _database.ExecuteNonQuery(cmd, Username, rec.OriginalPath, rec.CachedPath, rec.ServerPk, rec.Sha256);
                        }

                        transaction.Commit();
                    }
                }

                //if the original file is already in the cache, mark it for cleanup and update cache record
                if (_cachedFilesByOriginalPath.TryGetValue(rec.OriginalPath, out var oldRec))
                {
                    // The replaced copy is queued for deletion; if it is the same file as the new
                    // one, or is still used elsewhere, Cleanup's keep check spares it as long as a
                    // kept record uses it.
                    _cleanup.Add(oldRec.CachedPath);
                }

                _cachedFilesByOriginalPath[rec.OriginalPath] = rec;

                if (!rec.Sha256.IsNullOrEmpty())
                {
                    _cachedFilesByHash[rec.Sha256] = rec.CachedPath;
                }
            }
        }

        /// <summary>
        /// Deletes the copies of all unkept records, plus any queued replaced copies, except files
        /// that some kept record still points at; it then removes the unkept rows in one
        /// transaction.
        /// </summary>
        public void Cleanup()
        {
            Log.Info("Cleanup started...");
            //first, delete cached files that are no longer kept

            var cacheMisses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var keeps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Records read by Load start with Keep=false, so any record not marked kept during the
            // run is removed here.
            foreach (var rec in _cachedFilesByOriginalPath.Values)
            {
                if (rec.Keep)
                {
                    keeps.Add(rec.CachedPath);
                    continue;
                }

                _cleanup.Add(rec.CachedPath);
                cacheMisses.Add(rec.OriginalPath);
            }

            // Example: records A (Keep=false) and B (Keep=true) both use copy X; X is removed from
            // the deletion set, but A's row is still deleted below.
            _cleanup.ExceptWith(keeps);

            foreach (var cachedFile in _cleanup)
            {
                FileRemover.DeleteFile(cachedFile);
            }

            // The queue is emptied after deletion, so one copy is never deleted twice by later
            // Cleanup calls.
            _cleanup.Clear();

            if (cacheMisses.Count > 0)
            {
                lock (_candy)
                {
                    using (var conn = _database.NewConnection())
                    using (var cmd = conn.CreateCommand())
                    {
                        //second, remove "marked" records from tbl_cache
                        cmd.CommandText = "DELETE FROM tbl_cache WHERE tUsername = ? AND tOrgfpath = ?";

                        conn.Open();
                        using (var transaction = conn.BeginTransaction())
                        {
                            foreach (var record in cacheMisses)
                            {
                                if (Log.IsDebugEnabled)
                                {
                                    Log.Debug("Removing from database=[{0}]", record);
                                }

                                _database.ExecuteNonQuery(cmd, Username, record);
                            }

                            transaction.Commit();
                        }
                    }
                }
            }

            Log.Info("Cleanup completed.");
        }

        /// <summary>
        /// Deletes baseline and delta files that were never confirmed; stored records and confirmed
        /// copies are left alone.
        /// </summary>
        public void Dispose()
        {
            Log.Debug("Disposing...");
            foreach (var cacheFile in _cacheFiles.ToArray())
            {
                FileRemover.DeleteFile(cacheFile.Path);
            }

            foreach (var deltaFile in _deltaFiles.ToArray())
            {
                FileRemover.DeleteFile(deltaFile.Path);
            }

            _cacheFiles = new HashSet<ICacheFile>();
            _deltaFiles = new HashSet<ICacheFile>();
            Log.Debug("Disposing...done");
        }

        /// <summary>
        /// Starts with empty maps; existing rows in tbl_cache are not read.
        /// </summary>
        public static ICache New(IDatabase database, ICacheParams cacheParams) => NewCache(database, cacheParams);

        /// <summary>
        /// Fills both maps from the current user's rows; a duplicate original path or hash keeps
        /// the last row read.
        /// </summary>
        public static ICache Load(IDatabase database, ICacheParams cacheParams)
        {
            var cache = NewCache(database, cacheParams);
            foreach (var rec in cache.GetCacheRecords(cache.Username))
            {
                cache._cachedFilesByOriginalPath[rec.OriginalPath] = rec;
                if (!rec.Sha256.IsNullOrEmpty())
                {
                    cache._cachedFilesByHash[rec.Sha256] = rec.CachedPath;
                }
            }

            return cache;
        }

        /// <summary>
        /// Iterator: nothing runs until enumeration starts, and the lock is then held until
        /// enumeration ends; a null or empty username reads the rows of every user.
        /// </summary>
        private IEnumerable<CacheRecord> GetCacheRecords(string username)
        {
            lock (_candy)
            {
                var rows = username.IsNullOrEmpty()
                    ? _database.ExecuteReader(
                        "SELECT tOrgfpath, tCachefpath, numBaselinePkOnServer, sha256hash FROM tbl_cache")
                    : _database.ExecuteReader(
                        "SELECT tOrgfpath, tCachefpath, numBaselinePkOnServer, sha256hash FROM tbl_cache WHERE tUsername = ?",
                        username);
                // Keep is not a stored column, so every record read here starts with Keep=false.
                foreach (var row in rows)
                {
                    yield return new CacheRecord
                    {
                        OriginalPath = row.As<string>("tOrgfpath"),
                        CachedPath = row.As<string>("tCachefpath"),
                        ServerPk = row.As<long>("numBaselinePkOnServer"),
                        Sha256 = row.As<string>("sha256hash")
                    };
                }
            }
        }

        /// <summary>
        /// Deletes the top-level files of the temp folder one by one, counting successes and
        /// failures; no error leaves the method.
        /// </summary>
        public void CleanupTempFolder()
        {
            using (var operation = this.Operation())
            {
                try
                {
                    if (!Directory.Exists(CacheParams.Account.Settings.FolderTemp))
                    {
                        operation.Info("Temp folder does not exist, nothing to clean up");
                        return;
                    }

                    var deleted = 0;
                    var failedDeletions = 0;

                    foreach (var file in Directory.GetFiles(CacheParams.Account.Settings.FolderTemp))
                    {
                        try
                        {
                            FileRemover.DeleteFile(file);
                            deleted++;
                        }
                        catch (Exception)
                        {
                            failedDeletions++;
                        }
                    }

                    operation.Info("Deleted {0} files, failed to delete {1} files", deleted, failedDeletions);
                }
                catch (Exception e)
                {
                    operation.Error(e, "Failed to cleanup temp folder");
                }
            }
        }

        /// <summary>
        /// Deletes files in the cache folder that no row of any user refers to, because
        /// GetCacheRecords(null) reads all users' rows; matches are case-insensitive comparisons of
        /// the full path strings.
        /// </summary>
        public void CleanupOrphanedCache()
        {
            using (var operation = this.Operation())
            {
                try
                {
                    if (!Directory.Exists(CacheParams.Account.Settings.FolderCache))
                    {
                        operation.Info("Cache folder does not exist, nothing to clean up");
                        return;
                    }

                    var knownCacheFiles = new HashSet<string>(GetCacheRecords(null).Select(item => item.CachedPath),
                        StringComparer.OrdinalIgnoreCase);
                    var untrackedCacheFiles = new HashSet<string>(Directory.GetFiles(CacheParams.Account.Settings.FolderCache),
                        StringComparer.OrdinalIgnoreCase);

                    untrackedCacheFiles.ExceptWith(knownCacheFiles);

                    var bytesRemoved = 0L;
                    foreach (var item in untrackedCacheFiles)
                    {
                        try
                        {
                            // The size is read before deleting, so the total counts only files
                            // whose length could be read; the logged file count also includes
                            // files whose deletion failed.
                            bytesRemoved += new FileInfo(item).Length;
                            FileRemover.DeleteFile(item);
                        }
                        catch (Exception e)
                        {
                            operation.Error(e, "Failed to delete orphaned cache file [{0}]", item);
                        }
                    }

                    operation.Info($"Removed {untrackedCacheFiles.Count} orphaned cache files, total size {bytesRemoved.ToSizeString()}");
                }
                catch (Exception e)
                {
                    operation.Error(e, "Failed to cleanup orphaned cache");
                }
            }
        }

        private static Cache NewCache(IDatabase database, ICacheParams cacheParams) => new Cache(database, cacheParams);

        /// <summary>
        /// One stored copy per original path; only Keep lives solely in memory, and it defaults to
        /// false.
        /// </summary>
        internal class CacheRecord
        {
            public string CachedPath { get; set; }
            public bool Keep { get; set; }
            public string OriginalPath { get; set; }
            public long ServerPk { get; set; }
            public string Sha256 { get; set; }
        }

        /// <summary>
        /// Returned by Empty; it keeps no state, so every instance behaves the same.
        /// </summary>
        private sealed class EmptyCache : ICache
        {
            public void Confirm(DataUnit unit) { }

            public DataUnit CreateDeltaOrBaseline(DataUnit unit) => null;

            public DataUnit CreateBaseline(DataUnit unit) => null;

            public void Cleanup() { }

            public void Map(DataUnit unit, string hash, long id) { }

            public void Keep(DataUnit unit, bool force = false) { }

            public void Invalidate(DataUnit unit) { }

            public IEnumerable<string> CachedFileNames => Enumerable.Empty<string>();

            public void ForgetFiles(IReadOnlyCollection<string> localFilePaths) { }

            public void ForgetFolders(IReadOnlyCollection<string> localFolderPaths) { }

            public IDeltaFactoryResolver DeltaFactoryResolver => null;

            public void CleanupTempFolder() { }

            public void CleanupOrphanedCache() { }

            public void Dispose() { }
        }
    }
}
