/*
 * Keeps, per login, a map from local file paths to stored copies of those files, persisted through
 * database queries and mirrored in memory by path and by fingerprint hash. Callers ask for a delta
 * against a known stored copy or for a fresh baseline copy. New files wait in temporary sets until
 * Confirm turns a baseline into a record or deletes a delta file. Keep and Invalidate only flag
 * records, and Cleanup later deletes the files and rows of records left invalid.
 * CacheBackupsetFile presents a unit whose bytes are read from a stored path, possibly through a
 * network connection, and confirms itself to the cache when its backup ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Interfaces;
using VALSAFEN.Client.Core.DB.Queries.SQLite;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Caching.Queries;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Engines.Backup;
using ICache = DorbeVex.Client.Library.ICache;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;
using static System.StringComparer;
using static System.ToolsExt;

namespace DorbeVex.Client.Library.Core.Caching {
  public sealed class Cache : Logged, ICache, IDisposable {
    /// <summary>
    /// Held by Add and by the database part of Cleanup; the other members read and write the maps
    /// without taking it.
    /// </summary>
    private readonly object pLock = new object();

    /// <summary>
    /// Maps a fingerprint hash to the stored copy's path, ignoring case, so Map can point another
    /// unit with the same hash at an existing copy.
    /// </summary>
    private readonly Dictionary<string, string> cacheByFingerprint =
      new Dictionary<string, string>(OrdinalIgnoreCase);

    /// <summary>
    /// Keyed by the unit's local path and filled by Load and Add; a record's IsValid flag decides
    /// whether Cleanup keeps its stored copy.
    /// </summary>
    private readonly Dictionary<string, CacheRecord> cacheByPath =
      new Dictionary<string, CacheRecord>(OrdinalIgnoreCase);

    private readonly IDatabase database;
    private readonly IFileRemover fileRemover;
    private readonly ICacheFilter cacheFilter;
    private readonly ICacheFactory cacheFactory;
    private readonly IEventBus eventBus;
    private readonly string login;
    private readonly ICancellation userCancellation;
    private readonly IFingerprintCalculator fingerprintCalculator;
    /// <summary>
    /// Baseline files that are created but not yet confirmed; Confirm turns them into records, and
    /// Dispose deletes any that remain.
    /// </summary>
    private HashSet<ICacheFile> temporaryCacheFiles = new HashSet<ICacheFile>();
    /// <summary>
    /// Delta files waiting for Confirm, which deletes them; Dispose deletes any that are left over.
    /// </summary>
    private HashSet<ICacheFile> temporaryDeltaFiles = new HashSet<ICacheFile>();
    /// <summary>
    /// Stored paths whose record was replaced in Add; Cleanup deletes them unless a valid record
    /// still points at the same path.
    /// </summary>
    private readonly HashSet<string> toBeRemoved = new HashSet<string>(OrdinalIgnoreCase);

    private Cache(IDatabase database, ICacheParams cacheParams) {
      this.database = Guard.AgainstNull(database, nameof(database));
      fileRemover = cacheParams.FileRemover;
      cacheFilter = cacheParams.CacheFilter;
      login = cacheParams.Account.Login;
      // A factory built here wraps this instance, so the files it creates can call back into
      // Confirm.
      cacheFactory = cacheParams.CacheFactory ??
                     new CacheFactory(this, cacheParams.NetworkManager, cacheParams.FingerprintCalculator, cacheParams.Account);
      eventBus = cacheParams.EventBus ?? new VALSAFEN.Client.Core.Events.EventBus.EventBus(null);
      userCancellation = cacheParams.UserCancellation;
      fingerprintCalculator = cacheParams.FingerprintCalculator;
    }

    public DataUnit CreateDeltaOrBaseline(DataUnit unit) => CreateDeltaOrBaselineImpl(unit, false);

    public DataUnit CreateBaseline(DataUnit unit) => CreateDeltaOrBaselineImpl(unit, true);

    /// <summary>
    /// Returns null when the filter rejects the unit. A forced baseline skips the delta. Otherwise
    /// the delta is tried first, and a baseline is made whenever it yields null, such as when the
    /// path has no record or generation failed. A locked-file IOException from the delta path is
    /// not caught here and reaches the caller.
    /// </summary>
    private DataUnit CreateDeltaOrBaselineImpl(DataUnit u, bool forceBaseline) {
      Guard.AgainstNull(u, nameof(u));
      if(Log.IsDebugEnabled)
        Log.Debug("CreateDeltaOrBaseline", new object[]{u.PathWeak(), forceBaseline});
      // Is it cacheable?
      if (!cacheFilter.CanCache(u))
        return null;
      // Baseline
      if (forceBaseline)
        return CreateBaselineImpl(u);
      // Delta
      return CreateDeltaImpl(u) ?? CreateBaselineImpl(u);
    }

    private DataUnit CreateBaselineImpl(DataUnit u) {
      try {
        if(Log.IsInfoEnabled)
          Log.Info("CreateBaselineImpl", new object[]{u.Path()});
        // The file is tracked before CreateCache runs, so Dispose can still delete it if creation
        // throws or is cancelled.
        var cacheFile = cacheFactory.NewCacheFile(u);
        temporaryCacheFiles.Add(cacheFile);
        eventBus.Event<FileStatusChanged>().Raise(u.Path(), FileStatus.Uploading);
        eventBus.Event<FileStarted>()
          .Raise(u.Path(), u.Size, FileStatus.Uploading);
        // The fingerprint is refreshed before copying, so the hash Confirm later stores matches
        // the file's current content.
        MapUnitFingerprint(u);
        var result = cacheFile.CreateCache(userCancellation);
        result.IsNew = u.IsNew;
        return result;
      } catch (OperationCanceledException ex) {
        Log.Warn(ex.Message);
      } catch (Exception ex) {
        Log.Error(ex, "CreateBaselineImpl", new object[]{u.Path()});
        var msg = string.Format(Resources.Cache_CreateBaselineImpl_Cannot_cache__0__1_EventMsg,
          u.Path(), ex.Message);
        eventBus.Event<Events.Notifications.Warn>().Raise(msg);
        eventBus.Event<FileWarning>().Raise(FileArgs.FromUnit(u, msg));
      }

      return null;
    }

    /// <summary>
    /// Recomputes the unit's fingerprint when the file's last write time differs from the time
    /// recorded in the fingerprint. A missing calculator or a fingerprint without a path leaves it
    /// unchanged, and errors are only logged.
    /// </summary>
    private void MapUnitFingerprint(DataUnit u) {
      if (fingerprintCalculator == null || string.IsNullOrEmpty(u.Fingerprint?.Path))
        return;

      try {
        var f = u.Fingerprint;
        var lastWriteTimeUtc = File.GetLastWriteTimeUtc(f.Path);
        if (lastWriteTimeUtc != f.ModifyDateUtc)
          u.Fingerprint = fingerprintCalculator.Compute(u);
      } catch (Exception ex) {
        Log.Error(ex, "MapUnitCache", new object[]{u.Path()});
      }
    }

    /// <summary>
    /// Needs an existing record for the path: its stored copy is the base, and its fingerprint is
    /// the hash the delta is built against. Returns null when there is no record or CreateDelta
    /// yields nothing, so the caller falls back to a baseline.
    /// </summary>
    private DataUnit CreateDeltaImpl(DataUnit u) {
      if (!cacheByPath.TryGetValue(u.Path(), out var rec))
        return null;
      eventBus.Event<FileStatusChanged>().Raise(u.Path(), FileStatus.Deltagenerating);
      var file = cacheFactory.NewCacheFile(u, rec.CachedPath, rec.CachedId);
      var deltaFile = cacheFactory.NewDeltaFile(u, rec.CachedFingerprint, rec.CachedId);
      try {
        if(Log.IsInfoEnabled)
          Log.Info("CreateDeltaImpl", new object[]{u.Path()});
        var d = deltaFile.CreateDelta(file);
        if (d == null) return null;
        d.IsNew = u.IsNew;
        Log.Info("CreateDeltaImpl: Delta created");
        // Marks the base as still in use, so Cleanup does not delete the copy the delta depends
        // on.
        rec.IsValid = true;
        temporaryDeltaFiles.Add(deltaFile);
        return d;
      } catch (Exception ex) {
        Log.Error(ex, "CreateDeltaImpl");
        // After a delta failure on a non-temporary unit, a test open checks the source file. If it
        // is locked, the IOException is rethrown rather than falling back to a baseline; other IO
        // errors continue to the warning.
        if (ex is DeltaGenerationException && !(u is ITemporary))
          try {
            using (u.OpenRead()) { }
          } catch (IOException ex2) {
            if (ex2.FileIsLocked()) throw;
          }

        var msg2 = string.Format(
          Resources
            .Cache_CreateDeltaImpl_Cannot_generate_delta_for__0__1_EventMsg,
          u.Path(), ex.Message);
        eventBus.Event<Events.Notifications.Warn>().Raise(msg2);
        eventBus.Event<FileWarning>().Raise(FileArgs.FromUnit(u, msg2));
      }

      return null;
    }

    /// <summary>
    /// For a container, every record below the folder becomes valid. For a single file, validity
    /// follows the filter unless force is set. A path with no record is ignored.
    /// </summary>
    public void Keep(DataUnit unit, bool force = false) {
      Guard.AgainstNull(unit, nameof(unit));
      var path = unit.Path();
      if (unit.IsContainer) {
        // A trailing separator is ensured, so "C:\Data" and "C:\Data\" both give the prefix
        // "C:\Data\", which matches "C:\Data\a.txt" but not "C:\DataX\b.txt".
        var directory = $"{path.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}";
        foreach (var item in cacheByPath.Keys.Where(l => l.StartsWith(directory))) {
          cacheByPath[item].IsValid = true;
          Log.Debug("Cache Container Path {0}", new object[]{item});
        }
      } else if (cacheByPath.TryGetValue(path, out var cacheRecord)) {
        cacheRecord.IsValid = force || cacheFilter.CanCache(unit);
        if (!cacheRecord.IsValid && Log.IsDebugEnabled)
          Log.Debug("Cache Path {0} no longer valid due to changes", new object[]{path});
      }
    }

    /// <summary>
    /// Only clears flags, like Keep in reverse; the stored files and rows stay until Cleanup runs.
    /// </summary>
    public void Invalidate(DataUnit unit) {
      Guard.AgainstNull(unit, nameof(unit));
      var path = unit.Path();
      if (unit.IsContainer) {
        var directory = $"{path.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}";
        foreach (var item in cacheByPath.Keys.Where(l => l.StartsWith(directory))) {
          cacheByPath[item].IsValid = false;
          Log.Debug("Cache invalidated {0}", new object[]{item});
        }
      } else if (cacheByPath.TryGetValue(path, out var cacheRecord)) {
        cacheRecord.IsValid = false;
        Log.Debug("Cache invalidated {0}", new object[]{path});
      }
    }

    public IEnumerable<string> CachedFileNames => cacheByPath.Keys;

    /// <summary>
    /// Acts only on units that implement ICacheFile and are tracked here. A pending baseline
    /// becomes a record carrying the unit's ID and fingerprint hash; a pending delta file is
    /// deleted. Any other unit is ignored.
    /// </summary>
    public void Confirm(DataUnit unit) {
      Guard.AgainstNull(unit, nameof(unit));
      switch (unit) {
        case ICacheFile cache:
        if(Log.IsInfoEnabled)
          Log.Info("Confirm", new object[]{cache.Path});
        if (temporaryCacheFiles.Contains(cache)) {
          var cacheRecord = new CacheRecord {
            OriginalPath = unit.Path(),
            CachedPath = cache.Path,
            CachedId = unit.ID,
            CachedFingerprint = unit.Fingerprint?.Hash,
            IsValid = true
          };
          // Keeps CacheByPath in sync with Cache
          Add(cacheRecord);
          temporaryCacheFiles.Remove(cache);
        } else if (temporaryDeltaFiles.Contains(cache)) {
          // Is just lying around waiting for cleanup
          fileRemover.DeleteFile(cache.Path);
          temporaryDeltaFiles.Remove(cache);
        }

        break;
      }
    }

    public void ForgetFiles(IReadOnlyCollection<string> localFilePaths) {
      if (!AnySafe(localFilePaths)) return;
      using (OperationExt.Operation(this, localFilePaths.Count,
        "Forgetting {0} entries from Cache",
        ReportLogModes.StartAndEnd, LogLevel.Debug)) {
        // Paths without a record are filtered out first, because GetCacheRecord indexes the map
        // directly and would throw for an unknown key.
        var toRemove = localFilePaths.Where(cacheByPath.ContainsKey)
          .Select(GetCacheRecord).ToArray();
        RemoveFromCache(toRemove);
      }
    }

    public void ForgetFolders(IReadOnlyCollection<string> localFolderPaths) {
      if (!AnySafe(localFolderPaths)) return;
      using (OperationExt.Operation(this, localFolderPaths.Count,
        "Forgetting {0} folders from Cache",
        ReportLogModes.StartAndEnd, LogLevel.Debug)) {
        var toRemove = new List<CacheRecord>();
        // The prefix match ignores case, so forgetting "c:\data" also removes records under
        // "C:\Data\sub\".
        foreach (var folder in localFolderPaths.Select(c =>
          $@"{c.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}")
        ) {
          toRemove.AddRange(cacheByPath
            .Where(c => c.Key.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            .Select(c => c.Value));
        }

        RemoveFromCache(toRemove);
      }
    }

    /// <summary>
    /// A failed row is logged and the loop goes on, so one bad entry does not roll back the others.
    /// The stored copy is deleted only if a database row was removed and no remaining record uses
    /// it. The forgotten entries are also dropped from the in-memory maps.
    /// </summary>
    private void RemoveFromCache(IReadOnlyCollection<CacheRecord> toRemove) {
      if (!AnySafe(toRemove)) return;

      using (var operation = OperationExt.Operation(this, toRemove.Count,
        "Removing {0} entries from Cache",
        ReportLogModes.StartAndEnd, LogLevel.Debug)) {
        using (var connection = database.NewConnection())
        using (var command = connection.CreateCommand()) {
          command.CommandText = Cache_DeleteFromCache.Query;
          connection.Open();
          using (var transaction = connection.BeginTransaction()) {
            foreach (var item in toRemove) {
              try {
                operation.Debug("Forgetting {0}", new object[]{item.OriginalPath});
                var result = database.ExecuteNonQuery(command, new object[]{login, item.OriginalPath});
                if (result > 0) {
                  cacheByPath.Remove(item.OriginalPath);
                  // A copy can be shared after Map. For example, if units A and B both point at X,
                  // forgetting A leaves X on disk because B still uses it. Once no record uses X,
                  // its fingerprint entries are cleared, so Map can no longer hand out the deleted
                  // copy.
                  if (!cacheByPath.Values.Any(r => string.Equals(r.CachedPath, item.CachedPath,
                        StringComparison.OrdinalIgnoreCase))) {
                    foreach (var key in cacheByFingerprint
                               .Where(p => string.Equals(p.Value, item.CachedPath,
                                 StringComparison.OrdinalIgnoreCase))
                               .Select(p => p.Key).ToArray())
                      cacheByFingerprint.Remove(key);
                    fileRemover.DeleteFile(item.CachedPath);
                  }
                }
              } catch (Exception ex) {
                operation.Error(ex, "Could not remove Cache Entry from Cache");
              }
            }

            // The commit covers every item, including those that failed and were only logged.
            transaction.Commit();
          }
        }
      }
    }

    /// <summary>
    /// Reuses an already stored copy for a unit whose content hash is known. Nothing happens when
    /// no copy has that hash or the filter rejects the unit. The new record shares CachedPath with
    /// the earlier one.
    /// </summary>
    public void Map(DataUnit unit, string hash, long id) {
      Guard.AgainstNull(unit, nameof(unit));
      Guard.AgainstNullOrEmpty(hash, nameof(hash));
      if (!cacheByFingerprint.TryGetValue(hash, out var path))
        return;
      if (!cacheFilter.CanCache(unit))
        return;

      var cacheRecord = new CacheRecord {
        CachedPath = path,
        OriginalPath = unit.Path(),
        CachedFingerprint = hash,
        CachedId = id,
        IsValid = true
      };
      Add(cacheRecord);
      if(Log.IsDebugEnabled)
        Log.Debug($"Map: {hash} to {path} for {id}");
    }

    /// <summary>
    /// Writes the row first with the replace query. If that affects no row, it falls back to the
    /// insert-or-ignore query, whose parameters come in a different order. Then the maps are
    /// updated under the same lock.
    /// </summary>
    private void Add(CacheRecord record) {
      lock (pLock) {
        using (var connection = database.NewConnection())
        using (var command = connection.CreateCommand()) {
          command.CommandText = Cache_ReplaceIntoCache.Query;
          connection.Open();

          using (var transaction = connection.BeginTransaction()) {
            if (database.ExecuteNonQuery(command,
                record.CachedPath,
                record.CachedId,
                record.CachedFingerprint,
                login,
                record.OriginalPath
              ) == 0) {
              command.CommandText = Cache_InsertOrIgnoreIntoCache.Query;
              database.ExecuteNonQuery(command,
                login,
                record.OriginalPath,
                record.CachedPath,
                record.CachedId,
                record.CachedFingerprint
              );
            }

            transaction.Commit();
          }
        }

        // The previous copy for this path is queued for deletion. Cleanup still keeps it if a
        // valid record uses that path, as happens when Map reuses a copy.
        if (cacheByPath.TryGetValue(record.OriginalPath, out var oldRecord))
          toBeRemoved.Add(oldRecord.CachedPath);
        cacheByPath[record.OriginalPath] = record;
        if (!string.IsNullOrEmpty(record.CachedFingerprint)) {
          cacheByFingerprint[record.CachedFingerprint] = record.CachedPath;
        }
      }
    }

    /// <summary>
    /// Collects valid stored paths into keep, and invalid records' paths into the delete lists.
    /// Example: A (valid) and B (invalid) both point at X. X lands in keep and survives ExceptWith,
    /// so the file stays while B's database row is removed.
    /// </summary>
    public void Cleanup() {
      Log.Info("Cleanup Start");

      var remove = new HashSet<string>(OrdinalIgnoreCase);
      var keep = new HashSet<string>(OrdinalIgnoreCase);
      foreach (var item in cacheByPath.Values) {
        if (item.IsValid) {
          keep.Add(item.CachedPath);
        } else {
          toBeRemoved.Add(item.CachedPath);
          remove.Add(item.OriginalPath);
        }
      }

      toBeRemoved.ExceptWith(keep);
      foreach (var file in toBeRemoved)
        fileRemover.DeleteFile(file);
      // Cleared after deletion, so the same paths are not deleted again on the next run.
      toBeRemoved.Clear();
      // The database is opened only when at least one record was invalid.
      if (remove.Count > 0) {
        lock (pLock) {
          using (var connection = database.NewConnection())
          using (var command = connection.CreateCommand()) {
            command.CommandText = Cache_DeleteFromCache.Query;
            connection.Open();

            using (var transaction = connection.BeginTransaction()) {
              foreach (var path in remove) {
                if(Log.IsDebugEnabled)
                  Log.Debug("Forgetting {0}", new object[]{path});
                database.ExecuteNonQuery(command, login, path);
              }

              transaction.Commit();
            }
          }
        }
      }

      Log.Info("Cleanup Done");
    }

    /// <summary>
    /// Deletes only unconfirmed temporary files and resets the sets; records, stored copies and
    /// database rows are untouched.
    /// </summary>
    public void Dispose() {
      Log.Debug("Dispose Start");
      foreach (var unit in temporaryCacheFiles.ToArray())
        fileRemover.DeleteFile(unit.Path);
      foreach (var unit in temporaryDeltaFiles.ToArray())
        fileRemover.DeleteFile(unit.Path);
      temporaryCacheFiles = new HashSet<ICacheFile>();
      temporaryDeltaFiles = new HashSet<ICacheFile>();
      Log.Debug("Dispose End");
    }

    public static ICache New(IDatabase database, ICacheParams cacheParams) =>
      new Cache(database, cacheParams);

    /// <summary>
    /// Fills both maps from the rows stored for this login. Loaded records start with IsValid
    /// false, so Cleanup deletes them unless Keep, Map or a successful delta marks them first.
    /// </summary>
    public static ICache Load(IDatabase database, ICacheParams cacheParams) {
      var cache = New(database, cacheParams) as Cache;
      var items = database.ExecuteReader(Cache_ReadCache.Query, cache.login);
      foreach (var item in items) {
        var rec = new CacheRecord {
          OriginalPath = item.As<string>(Cache_ReadCache.OriginalPath),
          CachedPath = item.As<string>(Cache_ReadCache.CachedPath),
          CachedId = item.As<long>(Cache_ReadCache.CachedId),
          CachedFingerprint = item.As<string>(Cache_ReadCache.CachedFingerprint)
        };
        cache.cacheByPath[rec.OriginalPath] = rec;
        if (!string.IsNullOrEmpty(rec.CachedFingerprint))
          cache.cacheByFingerprint[rec.CachedFingerprint] = rec.CachedPath;
      }

      return cache;
    }

    /// <summary>
    /// A shared cache that does nothing: the create methods return null, and no files or records
    /// are ever made.
    /// </summary>
    public static ICache Empty { get; } = new EmptyCache();

    /// <summary>
    /// Throws KeyNotFoundException for an unknown path, which is why ForgetFiles filters first.
    /// </summary>
    private CacheRecord GetCacheRecord(string arg) => cacheByPath[arg];

    /// <summary>
    /// IsValid is held in memory only: Add does not write it and Load does not read it.
    /// </summary>
    internal sealed class CacheRecord {
      public string CachedPath { get; set; }

      public bool IsValid { get; set; }

      public string OriginalPath { get; set; }

      public long CachedId { get; set; }

      public string CachedFingerprint { get; set; }
    }

    private sealed class EmptyCache : ICache, IDisposable {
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
      public void Dispose() { }
    }
  }

  /// <summary>
  /// A Collection of cached data and the cache
  /// Use this object to delta fileData against
  /// </summary>
  public class CacheBackupsetFile : BackupsetFile {
    protected readonly DataUnit Target;
    private readonly ICache cache;
    protected readonly INetworkConnection NetCon;
    protected readonly string MyFolder;
    protected readonly string MyPath;
    protected readonly INetworkManager NetworkManager;
    protected DateTime modificationTimeUtc;

    /// <summary>
    /// The name is set to the target's path. A UNC path with no registered connection gets a guest
    /// connection on its folder. With a connection, MyPath becomes the remote form of the file
    /// path.
    /// </summary>
    protected CacheBackupsetFile(ICache cache, INetworkManager networkManager, DataUnit target,
      string filePath) : base(null) {
      this.cache = Guard.AgainstNull(cache, "cache");
      NetworkManager = Guard.AgainstNull(networkManager, nameof(networkManager));
      Target = Guard.AgainstNull(target, "target");
      Guard.AgainstNullOrEmpty(filePath, nameof(filePath));
      // Decouple the relations to the original unit
      name = target.Path(); // Overrides Backupset File Name
      if (target.IsMapped) MapTo(target.MappedLocalRoot, target.MappedRemoteRoot);
      NetCon = networkManager.GetNetConnection(filePath);
      if (NetCon == null && PathUtils.IsUnc(filePath))
        NetCon = networkManager.NewGuestNetConnection(System.IO.Path.GetDirectoryName(filePath));
      MyPath = NetCon != null ? NetCon.GetRemotePathFrom(filePath) : filePath;
      MyFolder = System.IO.Path.GetDirectoryName(MyPath);
    }

    /// <summary>
    /// Size and modification time are delegated to the target, so the stored copy reports the
    /// original file's metadata.
    /// </summary>
    public override long Size {
      get => Target.Size;
      set => Target.Size = value;
    }

    public override string ProtectPath() => Target.ProtectPath();

    /// <summary>
    /// Any network connection is opened before the file is read, and other readers are still
    /// allowed while it is open.
    /// </summary>
    public override Stream OpenRead() {
      if (NetCon != null) NetworkManager.OpenNetConnection(NetCon);
      return File.Open(MyPath, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    /// <summary>
    /// Confirm does anything only when this object's runtime type implements ICacheFile and is
    /// tracked by the cache; the target then finishes its own backup.
    /// </summary>
    public override void EndBackup() {
      // ReSharper disable once SuspiciousTypeConversion.Global
      cache.Confirm(this);
      Target.EndBackup();
    }

    /// <summary>
    /// A value set by a subclass takes precedence; until then, default makes this fall back to the
    /// target's time.
    /// </summary>
    public override DateTime ModificationTimeUtc() {
      if (modificationTimeUtc != default)
        return modificationTimeUtc;
      return Target.ModificationTimeUtc();
    }

    public override DateTime ModificationTime {
      get => Target.ModificationTime;
      set => Target.ModificationTime = value;
    }
  }
}
