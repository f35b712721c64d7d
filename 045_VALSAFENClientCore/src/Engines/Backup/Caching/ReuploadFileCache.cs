/*
 * Holds a backup session's baseline files and records confirmed baselines in tbl_cache for the
 * session's user. Every create call produces a baseline, never a delta: the cache file is
 * registered in _cacheFiles, status events are raised and the file is written. Confirm moves a
 * registered file into the database and queues any replaced file in _cleanup. Cleanup deletes the
 * queued files, and Dispose deletes files that were never confirmed. The shared state is guarded
 * by the _candy lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alphaleonis.Win32.Filesystem;

using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;

using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedContext.Logging;

using DorbeVex.ObraLio.Contracts;
using DorbeVex.Common.DB;

using Guard = System.Guard;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public sealed class ReuploadFileCache : Logged, ICache
    {
        private readonly IDatabase _database;
        private readonly IFileRemover _fileRemover;
        private readonly ICacheFactory _factory;
        private readonly IEventBus _eventBus;
        private readonly IBackupSession _session;
        private readonly string _username;

        public IDeltaFactoryResolver DeltaFactoryResolver { get; private set; }

        public void CleanupTempFolder()
        {
        }

        public void CleanupOrphanedCache()
        {
        }

        private readonly object _candy = new object();
        /// <summary>
        /// _cleanup holds records whose cached files Cleanup will delete, and _cacheFiles holds
        /// cache files created but not yet confirmed.
        /// </summary>
        private readonly List<Cache.CacheRecord> _cleanup = new List<Cache.CacheRecord>();
        private HashSet<ICacheFile> _cacheFiles = new HashSet<ICacheFile>();

        private ReuploadFileCache(IBackupSession session, IDatabase database, IFileRemover fileRemover, IDeltaFactoryResolver deltaFactoryResolver, ICacheFactory factory)
        {
            _session = Guard.AgainstNull(session, "session");
            _database = Guard.AgainstNull(database, "database");
            _fileRemover = Guard.AgainstNull(fileRemover, "fileRemover");
            DeltaFactoryResolver = Guard.AgainstNull(deltaFactoryResolver, "deltaFactoryResolver");

            // When no factory is passed, a CacheFactory is built around this instance, so the
            // files it creates confirm back to this cache.
            _factory = factory ?? new CacheFactory(this, session.NetworkManager, session.FingerprintCalculator, session.Account);
            _eventBus = session.Bus;
            _username = session.Account.Login;
        }

        /// <summary>
        /// Both this method and CreateBaseline go through Create, so a baseline is made even when a
        /// delta or baseline is asked for.
        /// </summary>
        public DataUnit CreateDeltaOrBaseline(DataUnit unit)
        {
            return Create(unit);
        }

        public DataUnit CreateBaseline(DataUnit unit)
        {
            return Create(unit);
        }

        private DataUnit Create(DataUnit unit)
        {
            Guard.AgainstNull(unit, "unit");

            if (Log.IsDebugEnabled)
            {
                Log.Debug("Cache.Create, path = {0}", unit.PathWeak());
            }

            // A unit that no delta factory type accepts is not cached and yields null; the
            // resolved type is not used further.
            if (!DeltaFactoryResolver.TryResolveByBaseLineType(unit, out Type factoryType)) {
                return null;
            }

            return CreateBaselineImpl(unit);
        }

        private DataUnit CreateBaselineImpl(DataUnit unit)
        {
            try
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info("Caching file [{0}]...", unit.Path());
                }

                var cachefile = _factory.NewCacheFile(unit);

                // Registering before the file is written lets Dispose remove a partly written file
                // that is never confirmed.
                lock (_candy)
                {
                    _cacheFiles.Add(cachefile);
                }

                _eventBus.Event<FileStatusChanged>().Raise(unit.Path(), FileStatus.Cache);
                _eventBus.Event<FileStarted>().Raise(unit.Path(), unit.Size, FileStatus.Cache);

                // The returned unit is the cache file itself.
                return cachefile.CreateCache(_session.SessionCancellation);
            }
            catch (OperationCanceledException ex)
            {
                // A cancellation is only logged, while other failures also raise a Warn event;
                // both paths end by returning null.
                Log.Warn(ex.Message);
            }
            catch (Exception e)
            {
                _eventBus.Event<Warn>().Raise(string.Format(Resources.Cache_CreateBaselineImpl_Cannot_cache__0__1_EventMsg, unit.Path(), e.Message));
                
                Log.Error(e, "Failed to create a new cache for [{0}]", unit.Path());
            }

            return null;
        }

        public void Keep(DataUnit unit, bool force = false)
        {
        }

        public void Invalidate(DataUnit unit)
        {
        }

        public IEnumerable<string> CachedFileNames
        {
            get { return Enumerable.Empty<string>(); }
        }

        public void ForgetFiles(IReadOnlyCollection<string> localFilePaths)
        {
        }

        public void ForgetFolders(IReadOnlyCollection<string> localFolderPaths)
        {
        }

        public void Confirm(DataUnit unit)
        {
            Guard.AgainstNull(unit, "unit");

            // Units that are not cache files, and cache files this cache did not create or has
            // already confirmed, are ignored.
            var cacheFile = unit as ICacheFile;
            if (cacheFile != null)
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info("Confirming [{0}]", cacheFile.Path);
                }

                // The lock covers the whole if; Update takes the same lock again, which works
                // because Monitor locks are reentrant on the same thread.
                lock (_candy)
                if (_cacheFiles.Contains(cacheFile))
                {
                    var rec = new Cache.CacheRecord
                    {
                        OriginalPath = unit.Path(),
                        CachedPath = cacheFile.Path,
                        ServerPk = unit.ID,
                        Sha256 = (unit.Fingerprint != null) ? unit.Fingerprint.Hash : null,
                        Keep = true
                    };

                    Update(rec);

                    // Removing the file after Update keeps Dispose from deleting a confirmed file.
                    _cacheFiles.Remove(cacheFile);
                }
            }
        }

        public void Map(DataUnit unit, string hash, long id)
        {
        }

        /// <summary>
        /// Finds the user's row for the original path. If one exists, its old cached file is queued
        /// for deletion when that row is the only one of the user pointing to it, e.g. a count of 2
        /// means another original still uses the file. The row then points at the new cached file,
        /// key and hash. If no row exists, the new record itself is marked Keep false and queued,
        /// so its file is deleted at Cleanup.
        /// </summary>
        private void Update(Cache.CacheRecord rec)
        {
            lock (_candy)
            {
                using (var con = _database.NewConnection())
                using (var stat = con.CreateCommand())
                {
                    con.Open();

                    using (var transaction = con.BeginTransaction())
                    {
                        var dbRow = _database.ExecuteReader("SELECT tOrgfpath, tCachefpath, numBaselinePkOnServer, sha256hash FROM tbl_cache WHERE tUsername = ? AND tOrgfpath = ?",
                            _username, rec.OriginalPath).FirstOrDefault();

                        if (dbRow != null)
                        {
                            var cacheRecord = GetCacheRecord(dbRow);

                            if (_database.ExecuteScalar<int>("SELECT COUNT(tCachefpath) FROM tbl_cache WHERE tUsername = ? AND tCachefpath = ?",
                                _username, cacheRecord.CachedPath) == 1)
                            {
                                _cleanup.Add(cacheRecord); 
                            }

                            stat.CommandText = "UPDATE tbl_cache SET tCachefpath = ?, numBaselinePkOnServer = ?, sha256hash = ? WHERE tUsername = ? AND tOrgfpath = ?";
                            _database.ExecuteNonQuery(stat, rec.CachedPath, rec.ServerPk, rec.Sha256, _username, rec.OriginalPath);                    
                        }
                        else
                        {
                            rec.Keep = false;

                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("File {0} is marked as keep=false", rec.OriginalPath);
                            }

                            _cleanup.Add(rec);
                        }

                        transaction.Commit();
                    }
                }
            }
        }

        public void Cleanup()
        {
            using (this.Operation(0, "Cleanup"))
            {
                lock (_candy)
                {
                    // Both places that add to _cleanup set Keep to false, so each queued record's
                    // file is passed to the remover.
                    foreach (var rec in _cleanup) {
                        if (!rec.Keep) {
                            _fileRemover.DeleteFile(rec.CachedPath);
                        }
                    }

                    // Clearing the list stops a later Cleanup from deleting the same files again.
                    _cleanup.Clear();
                }
            }
        }

        public void Dispose()
        {
            using (this.Operation(0, "Dispose"))
            {
                lock (_candy)
                {
                    // Files still in the set were created but never confirmed, so their copies are
                    // deleted and the set is replaced by an empty one.
                    foreach (var cacheFile in _cacheFiles)
                    {
                        _fileRemover.DeleteFile(cacheFile.Path);
                    }
                    _cacheFiles = new HashSet<ICacheFile>();
                }
            }
        }

        /// <summary>
        /// A null remover becomes a CacheFileRemover on the session's network manager, and a null
        /// factory is replaced in the constructor.
        /// </summary>
        public static ICache New(IBackupSession session, IDatabase database, IDeltaFactoryResolver deltaFactoryResolver, IFileRemover remover = null, ICacheFactory factory = null)
        {
            return NewCache(session, database, remover, deltaFactoryResolver, factory);
        }

        private static ReuploadFileCache NewCache(IBackupSession session, IDatabase database, IFileRemover remover, IDeltaFactoryResolver deltaFactoryResolver, ICacheFactory factory)
        {
            return new ReuploadFileCache(session, database, remover ?? new CacheFileRemover(session.NetworkManager), deltaFactoryResolver, factory);
        }

        internal static Cache.CacheRecord GetCacheRecord(DatabaseRow row)
        {
            // Keep is false, so a record read from the database is deleted once Update queues it.
            return new Cache.CacheRecord
            {
                CachedPath = row.As<string>("tCachefpath"),
                Keep = false,
                OriginalPath = row.As<string>("tOrgfpath"),
                Sha256 = row.As<string>("sha256hash"),
            };
        }
    }
}
