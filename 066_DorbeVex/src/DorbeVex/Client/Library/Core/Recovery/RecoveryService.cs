/*
 * Keeps a per-account local database of recoverable backup data in step with the backup server,
 * and lets callers remove files, old versions and folders from it. One instance is cached per
 * login. A refresh runs on a worker task under a named mutex: it pulls recovery records page by
 * page into the Folders and Files tables through a folder cache, pulls deleted-file IDs page by
 * page into DeletedFiles, then removes orphaned versions and empty folders and compacts the
 * database when the stored marks moved. Refresh, delete and cleanup paths share one database lock,
 * and progress and completion go out as UI-thread messages through the instance's event
 * aggregator. StartRefresh and StopRefresh coordinate through a refresh lock, a cancellation
 * source and an async reset event that FinishRefresh signals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Operations;
using Operations.Exceptions;
using Operations.Logger;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Loggers;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;
using DorbeVex.Client.Library.Core.LocalBackup;
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.Client.Library.Tools;
using File = Alphaleonis.Win32.Filesystem.File;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using Path = Alphaleonis.Win32.Filesystem.Path;
using DorbeVex.Common;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.Recovery
{
    public class RecoveryService : Logged
    {
        /// <summary>
        /// Built once from the account in the constructor; supplies the login and auth token to
        /// every server call made through AuthHelper.CallWithTokenRenew.
        /// </summary>
        private readonly ICredentialsProvider credentialsProvider;
        /// <summary>
        /// Created anew by web.Init at the start of every refresh, so it is null until the first
        /// refresh reaches that point.
        /// </summary>
        private IWebService<IBackupDataService> backupDataService;
        /// <summary>
        /// One instance per account login; keys compare case-insensitively with the invariant
        /// culture, so logins differing only in case share an instance and all its state.
        /// </summary>
        private static readonly Dictionary<string, RecoveryService> instances = new Dictionary<string, RecoveryService>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Guards the running check in StartRefresh and StopRefresh and the signalling of
        /// refreshDone in FinishRefresh.
        /// </summary>
        private readonly object refreshLock = new object();
        /// <summary>
        /// Always set together with cancellationToken through SetCancellationSource; null between
        /// refreshes.
        /// </summary>
        private CancellationTokenSource cancellationSource;
        /// <summary>
        /// Observed by every ThrowIfCancelled call and connection open; reverts to
        /// CancellationToken.None when the source is cleared, so work done between refreshes never
        /// sees a cancellation.
        /// </summary>
        private CancellationToken cancellationToken = CancellationToken.None;
        /// <summary>
        /// Serializes most database writes between the refresh worker, its deleted-files task and
        /// the public delete methods; Monitor locks are re-entrant, so nested acquisition on one
        /// thread, as when DeleteFileIds calls CleanUp, does not block.
        /// </summary>
        private readonly object databaseLock = new object();
        /// <summary>
        /// Passed to web.Init for both services; fixed at construction, so a later Get with a
        /// different retryAttempts does not change it for a cached instance.
        /// </summary>
        private readonly Nullable<int> maxRetries;
        /// <summary>
        /// Replaced on every Get call, not only when the instance is created.
        /// </summary>
        private IDatabase database;
        /// <summary>
        /// Created per refresh by StartRefresh, then set and nulled by FinishRefresh; StopRefresh
        /// awaits it to learn that the worker has finished.
        /// </summary>
        private AsyncAutoResetEvent refreshDone;
        /// <summary>
        /// Upper bound for waiting on the refresh mutex; exceeding it makes AcquireRecoveryMutex
        /// throw TimeoutException.
        /// </summary>
        private static readonly TimeSpan mutexTimeout = TimeSpan.FromHours(1);
        private IWebService<IRecover> recoverService;
        /// <summary>
        /// Set only by the Get overload that takes it; when null, a refresh skips building the
        /// local backup cache.
        /// </summary>
        private ILocalBackupManager localBackupManager;
        /// <summary>
        /// Message of the latest refresh failure, or null; handed to FinishRefresh and so to
        /// subscribers of the finished message.
        /// </summary>
        private string lastError;

        /// <summary>
        /// Private so that instances come only from Get, which keeps one service per login.
        /// </summary>
        private RecoveryService(Account account, IDatabase recoverDb, int? retryAttempts)
        {
            Guard.AgainstNull(account, "account");
            // Raises the process-wide ServicePointManager connection limit, which affects every
            // HTTP endpoint in the process, not just this service's.
            ServicePointManager.DefaultConnectionLimit = 100;
            // Falls back to the default recovery database when none is supplied; Get assigns the
            // database again right after construction.
            database = recoverDb ?? DB.Recover();
            maxRetries = retryAttempts;
            credentialsProvider = new CredentialsProvider(account);
            events = new EventAggregator();
            // A Folders table that already has a ParentID column counts as migrated, so the delete
            // methods skip the migration in LoadFolderCache.
            foldersMigrated = HasFolderParentIds();
        }

        public bool IsRefreshing => isRefreshing;

        public bool IsRefreshed => isRefreshed;

        public bool IsRefreshingFailed => isRefreshingFailed;

        private bool IsRunning()
        {
            return IsRefreshing;
        }

        private void ThrowIfCancelled()
        {
            cancellationToken.ThrowIfCancellationRequested();
        }

        private CancellationTokenSource GetCancellationSource()
        {
            return cancellationSource;
        }

        /// <summary>
        /// Keeps the token field in step with the source; passing null resets the token to None so
        /// that later ThrowIfCancelled calls pass.
        /// </summary>
        private void SetCancellationSource(CancellationTokenSource source)
        {
            cancellationToken = source?.Token ?? CancellationToken.None;
            cancellationSource = source;
        }

        private void SetRefreshing(bool value)
        {
            isRefreshing = value;
        }

        private void SetRefreshed(bool value)
        {
            isRefreshed = value;
        }

        private void SetRefreshingFailed(bool value)
        {
            isRefreshingFailed = value;
        }

        public IEventAggregator Events => events;

        private readonly IEventAggregator events;

        /// <summary>
        /// Set true by the constructor when ParentID exists and by LoadFolderCache once it has run;
        /// while false, each delete method first calls LoadFolderCache only for its migration.
        /// </summary>
        private bool foldersMigrated;

        private bool isRefreshing;

        /// <summary>
        /// Only ever set to true in this class, so once a refresh succeeds it stays true even if
        /// later refreshes fail or are cancelled.
        /// </summary>
        private bool isRefreshed;

        private bool isRefreshingFailed;

        /// <summary>
        /// Set false at the start of each refresh and true when LoadRecoveryData ends, whether
        /// loading succeeded or not.
        /// </summary>
        private bool isRecoveryDataFinished;

        public bool IsRecoveryDataFinished => isRecoveryDataFinished;

        private void SetRecoveryDataFinished(bool value)
        {
            isRecoveryDataFinished = value;
        }

        /// <summary>
        /// Returns the cached instance for the account's login, creating it on first use. recoverDb
        /// and retryAttempts only shape a new instance, except that the database is reassigned on
        /// every call; this overload leaves any previously set localBackupManager in place.
        /// </summary>
        public static RecoveryService Get(Account account, IDatabase recoverDb = null, int? retryAttempts = null)
        {
            Guard.AgainstNull(account, "account");
            if (!instances.TryGetValue(account.Login, out RecoveryService service))
            {
                service = new RecoveryService(account, recoverDb, retryAttempts);
                instances.Add(account.Login, service);
            }

            service.database = recoverDb ?? DB.Recover();
            return service;
        }

        /// <summary>
        /// Same as the other Get overload, but it also replaces localBackupManager on every call,
        /// so passing null here turns off local cache creation for later refreshes.
        /// </summary>
        public static RecoveryService Get(Account account, ILocalBackupManager localBackupManager, IDatabase recoverDb = null, int? retryAttempts = null)
        {
            Guard.AgainstNull(account, "account");
            if (!instances.TryGetValue(account.Login, out RecoveryService service))
            {
                service = new RecoveryService(account, recoverDb, retryAttempts);
                instances.Add(account.Login, service);
            }

            service.database = recoverDb ?? DB.Recover();
            service.localBackupManager = localBackupManager;
            return service;
        }

        /// <summary>
        /// Opens the named mutex without initial ownership and waits up to mutexTimeout for it;
        /// because it is named, other processes opening the same name wait on it too. The caller
        /// owns the returned mutex and must release and dispose it.
        /// </summary>
        private static Mutex AcquireRecoveryMutex()
        {
            var retVal = new Mutex(false, "81e70ddde2b945ab96e39b42b3c2dd67");
            bool acquired;
            try
            {
                acquired = retVal.WaitOne(mutexTimeout);
            }
            catch (System.Threading.AbandonedMutexException exc)
            {
                acquired = true;
                SysLog.Warn(exc);
            }

            if (!acquired)
            {
                throw new TimeoutException();
            }

            return retVal;
        }

        /// <summary>
        /// Runs a refresh synchronously and retries only when StartRefresh throws, sleeping
        /// retryAfter after each throw; a refresh that ends with IsRefreshingFailed set is not
        /// retried. For example, with maxAttempts 3 and three throws it sleeps three times and
        /// returns false; if the first call completes with no failure flag, it returns true at
        /// once.
        /// </summary>
        public static bool TryRefresh(Account account, TimeSpan retryAfter, int maxAttempts = 3)
        {
            Guard.AgainstNull(account, "account");
            var failures = 0;
            var failed = false;
            do
            {
                try
                {
                    // The retry count of 10 applies only if this call creates the instance.
                    var service = Get(account, retryAttempts: 10);
                    // If a refresh is already running, StartRefresh returns at once, and failed
                    // then reflects the flag left by that run or an earlier one.
                    service.StartRefresh().Wait();
                    failed = service.IsRefreshingFailed;
                }
                catch (Exception)
                {
                    failed = true;
                    failures++;
                    Thread.Sleep(retryAfter);
                    // In a do-while, continue jumps to the loop condition, so failures still bound
                    // the number of attempts.
                    continue;
                }

                break;
            } while (failures < maxAttempts);

            return !failed;
        }

        /// <summary>
        /// Lists each distinct FileDate in DeltaFiles, newest first; the cast expects the column to
        /// come back as DateTime.
        /// </summary>
        public DateTime[] BackupDates()
        {
            return database.ExecuteQuery(@"
select distinct FileDate
from DeltaFiles
order by FileDate desc", Array.Empty<object>()).Select(row => row["FileDate"]).Cast<DateTime>().ToArray();
        }

        /// <summary>
        /// Removes the given folders and their contents from the local database and returns the IDs
        /// of folders treated as deleted. IDs of the given folders with positive IDs, and of every
        /// Folders row matched by a LIKE pattern on their relative paths, go to DeleteVersions in
        /// batches. Then empty folders along the ancestor chains are removed deepest first in one
        /// transaction. Every requested folder ID is added to the result even when its row stayed.
        /// </summary>
        public HashSet<long> DeleteFolders(List<DataUnit> folders)
        {
            Guard.AgainstNull(folders, "folders");
            if (!foldersMigrated)
            {
                // The cache is disposed at once; the call is made only for the schema migration it
                // performs when ParentID is missing.
                using (LoadFolderCache())
                {
                }
            }

            // Sizes are reset before the empty check, so cached sizes of the given folders and
            // their ancestors are cleared even when nothing is deleted.
            ResetDirectorySizes(folders);
            if (folders.Count == 0)
            {
                return new HashSet<long>();
            }

            var ids = new List<object>();
            lock (databaseLock)
            {
                using (var connection = database.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "select ID from Folders where RootName = @r and FolderPath like @f escape \'\\\'";
                    connection.Open(cancellationToken);
                    foreach (var folder in folders)
                    {
                        if (folder.ID > 0)
                        {
                            ids.Add(folder.ID);
                        }

                        var root = folder.RootRoot();
                        if (root == null)
                        {
                            // A folder with no root ends the whole call with an empty set, so
                            // nothing is deleted, not even for folders already collected.
                            return new HashSet<long>();
                        }

                        var relativePath = folder.PathRelative(root);
                        // Trailing separators are trimmed first, so a path given with or without a
                        // final separator yields the same pattern.
                        var pattern = string.Format(@"{0}\%", relativePath.TrimEnd(Path.DirectorySeparatorChar));
                        var childIds = database.ExecuteReader(command, root.Name, pattern).Select(row => row["ID"]);
                        ids.AddRange(childIds);
                    }
                }

                if (ids.Count == 0)
                {
                    return new HashSet<long>();
                }

                var placeholders = new StringBuilder();
                var batch = new List<object>();
                // IDs go out in statements of at most 500 parameters; for example, 1200 IDs give
                // batches of 500 and 500 inside the loop, and 200 flushed after it.
                for (var index = 0; index < ids.Count; index++)
                {
                    if (index % 500 == 0 && index > 0)
                    {
                        DeleteVersions(placeholders.ToString().TrimEnd(','), batch.ToArray());
                        placeholders = new StringBuilder();
                        batch = new List<object>();
                    }

                    placeholders.Append("?,");
                    batch.Add(ids[index]);
                }

                if (batch.Count > 0)
                {
                    DeleteVersions(placeholders.ToString().TrimEnd(','), batch.ToArray());
                }

                // Includes the folders themselves and their ancestors below the root, ordered
                // deepest first; DeleteEmptyFolders removes only a folder with no files and no
                // subfolders, so a parent can go in the same pass once its last child is gone.
                var folderIds = GetFolderIdsDeepestFirst(folders, true);
                HashSet<long> deleted;
                using (var connection = database.NewConnection())
                {
                    connection.Open(cancellationToken);
                    using (var transaction = connection.BeginTransaction())
                    {
                        deleted = DeleteEmptyFolders(connection, folderIds);
                        transaction.Commit();
                    }
                }

                // Every requested folder is reported as deleted, whether or not its row was
                // removed here.
                foreach (var folder in folders)
                {
                    if (!deleted.Contains(folder.ID))
                    {
                        deleted.Add(folder.ID);
                    }
                }

                return deleted;
            }
        }

        /// <summary>
        /// Collects each unit (when includeSelf is true) and its ancestors, up to but not including
        /// the first ancestor with ID 0, which serves as the root for building keys. Units with no
        /// such ancestor are skipped. The result is ordered by key descending, the order
        /// DeleteFolders relies on for deepest-first deletion.
        /// </summary>
        private long[] GetFolderIdsDeepestFirst(IEnumerable<DataUnit> units, bool includeSelf)
        {
            var keys = new Dictionary<long, string>();
            foreach (var unit in units)
            {
                var current = unit;
                var chain = new List<DataUnit>();
                if (includeSelf)
                {
                    chain.Add(unit);
                }

                DataUnit root = null;
                while (current.Parent() != null)
                {
                    current = current.Parent();
                    if (current.ID == 0)
                    {
                        root = current;
                        break;
                    }

                    chain.Add(current);
                }

                if (root != null)
                {
                    foreach (var item in chain)
                    {
                        // An item that already has a key had its ancestors recorded when it was
                        // first walked, so the rest of this chain is skipped.
                        if (keys.ContainsKey(item.ID))
                        {
                            break;
                        }

                        var relativePath = item.PathRelative(root);
                        var key = RecoveryRecord.GenerateFolderKey(root.Name, relativePath);
                        keys.Add(item.ID, key);
                    }
                }
            }

            // Uses default string ordering, unlike the case-insensitive comparer in
            // GetFolderChainIds.
            return keys.OrderByDescending(pair => pair.Value).Select(pair => pair.Key).ToArray();
        }

        /// <summary>
        /// The placeholder count must match the number of ids; the same batch removes rows from
        /// both Versions and VersionDetails.
        /// </summary>
        private void DeleteVersions(string placeholders, object[] ids)
        {
            database.ExecuteNonQuery("delete from Versions where FileID in (" + placeholders + ")", ids);
            database.ExecuteNonQuery("delete from VersionDetails where FileID in (" + placeholders + ")", ids);
        }

        /// <summary>
        /// Marks every version of each given unit as deleted by inserting its file ID into
        /// DeletedFiles, then runs CleanUp and returns the folder IDs that CleanUp removed.
        /// </summary>
        public HashSet<long> DeleteFiles(IReadOnlyCollection<DataUnit> files)
        {
            Guard.AgainstNull(files, "files");
            if (!foldersMigrated)
            {
                using (LoadFolderCache())
                {
                }
            }

            ResetDirectorySizes(files);
            // Materialized before DeleteFileIds takes the database lock, so unit versions are read
            // outside it.
            var fileIds = files.SelectMany(unit => unit.Versions().Select(version => version.FileID)).ToArray();
            return DeleteFileIds(fileIds);
        }

        /// <summary>
        /// Like DeleteFiles, but only for old versions. The query is lazy, so OldVersions is
        /// enumerated inside InsertDeletedFiles while the database lock is held. Distinct applies
        /// per unit, so an ID shared by two units can still appear twice.
        /// </summary>
        public HashSet<long> DeleteOldVersions(IReadOnlyCollection<DataUnit> files)
        {
            Guard.AgainstNull(files, "files");
            if (!foldersMigrated)
            {
                using (LoadFolderCache())
                {
                }
            }

            ResetDirectorySizes(files);
            var fileIds = files.SelectMany(unit => unit.OldVersions().Select(version => version.FileID).Distinct());
            return DeleteFileIds(fileIds);
        }

        /// <summary>
        /// Walks from each unit to the top of its parent chain and resets every RecoveryDirectory
        /// on the way; an ancestor shared by several units is reset once per unit.
        /// </summary>
        private void ResetDirectorySizes(IEnumerable<DataUnit> units)
        {
            foreach (var unit in units)
            {
                var current = unit;
                do
                {
                    if (current is RecoveryDirectory directory)
                    {
                        directory.ResetSize();
                    }

                    current = current.Parent();
                } while (current != null);
            }
        }

        /// <summary>
        /// Insert and cleanup run under one lock acquisition, so no other locked database work can
        /// come between them.
        /// </summary>
        private HashSet<long> DeleteFileIds(IEnumerable<string> fileIds)
        {
            lock (databaseLock)
            {
                InsertDeletedFiles(fileIds);
                return CleanUp();
            }
        }

        /// <summary>
        /// The returned task is discarded, so any exception it ends with goes unobserved by this
        /// caller.
        /// </summary>
        public void StartRefreshWithoutWaiting(IWebBinding wb = null)
        {
            StartRefresh(wb);
        }

        /// <summary>
        /// Starts a refresh on a worker task and completes when that task ends; a call made while a
        /// refresh is running returns at once without waiting. Before the worker starts, the
        /// failure message is cleared and a new cancellation source and completion event are
        /// installed. The worker's Refresh handles its own errors and calls FinishRefresh.
        /// </summary>
        public async Task StartRefresh(IWebBinding wb = null)
        {
            lock (refreshLock)
            {
                if (IsRunning())
                {
                    Log.Info("Skipped because already running");
                    return;
                }
            }

            SetRefreshing(true);
            lastError = null;
            SetCancellationSource(new CancellationTokenSource());
            refreshDone = new AsyncAutoResetEvent();
            // The ambient operation is captured here and restored on the worker thread, so the
            // worker logs within the caller's operation.
            var current = Operation.Current;
            var refreshTask = Task.Factory.StartNew(() =>
            {
                Operation.Current = current;
                Refresh(wb);
            }, cancellationToken);
            try
            {
                await refreshTask;
            }
            catch (Exception)
            {
                // Refresh catches exceptions inside its try block, so what arrives here comes from
                // outside it, such as a mutex wait timing out or the task being cancelled before
                // it starts. FinishRefresh is called here so completion is still published and
                // StopRefresh waiters are released before the exception is rethrown.
                FinishRefresh(lastError);
                throw;
            }
        }

        /// <summary>
        /// Requests cancellation of the running refresh and waits until FinishRefresh signals the
        /// completion event; returns false without waiting when no refresh is running.
        /// </summary>
        public async Task<bool> StopRefresh()
        {
            lock (refreshLock)
            {
                if (!IsRunning())
                {
                    return false;
                }

                try
                {
                    // With false, every registered callback runs even if one throws, and their
                    // exceptions come back as one AggregateException, which the catch below
                    // discards.
                    GetCancellationSource().Cancel(false);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Awaited outside refreshLock, since FinishRefresh needs that lock to signal the
            // event.
            await refreshDone.WaitOne();
            return true;
        }

        /// <summary>
        /// Worker body of a refresh; state is an optional IWebBinding. The order is fixed: recovery
        /// records load first, then the deleted-files passes are awaited, then CleanUp runs, then
        /// the cache task is awaited, and Vacuum runs last, only when the marks changed. Every exit
        /// from the try, including the early returns, passes through the finally, which clears the
        /// running flag, releases the mutex and calls FinishRefresh.
        /// </summary>
        private void Refresh(object state)
        {
            using (var operation = this.Operation())
            {
                // Acquired before the try block, so a TimeoutException here skips the finally
                // below and surfaces in StartRefresh.
                using (var mutex = AcquireRecoveryMutex())
                {
                    lastError = null;
                    SetRefreshingFailed(false);
                    SetRecoveryDataFinished(false);
                    var web = state as IWebBinding ?? WS.Binding;
                    try
                    {
                        ThrowIfCancelled();
                        var current = Operation.Current;
                        // Local backup cache creation runs in parallel with the download and is
                        // only awaited near the end.
                        var cacheTask = localBackupManager == null ? null : Task.Run(() =>
                        {
                            Operation.Current = current;
                            using (this.Operation("StartCreatingCache"))
                            {
                                localBackupManager.TryCreateCache(cancellationToken);
                            }
                        }, cancellationToken);
                        // Loaded twice: recoveryMax advances as batches are saved, while
                        // initialMax keeps the loaded state for the comparison before Vacuum.
                        var recoveryMax = RecoveryMax.Load(database);
                        var initialMax = RecoveryMax.Load(database);
                        // Service channels are created per refresh, using the retry count fixed at
                        // construction.
                        recoverService = web.Init<IRecover>(maxRetries);
                        backupDataService = web.Init<IBackupDataService>(maxRetries);
                        // An async method runs synchronously up to its first await, so
                        // InitializeDeletedIdIfEmpty runs on this thread before LoadRecoveryData,
                        // and only the paging of deleted files overlaps the record download; both
                        // update and save the same recoveryMax.
                        var deletedTask = UpdateDeletedFilesAsync(recoveryMax);
                        if (!LoadRecoveryData(recoveryMax, ApplicationSettings.RecoveryBatchSize))
                        {
                            // LoadRecoveryData has already set lastError; the finally still
                            // reports it, and the deleted-files task is left unawaited.
                            return;
                        }

                        deletedTask.Wait();
                        // A second pass runs after the first finishes and continues from the
                        // DeleteId the first one saved; with Folders now filled by the download,
                        // it pages instead of re-initializing unless no folders exist.
                        UpdateDeletedFilesAsync(recoveryMax).Wait();
                        CleanUp();
                        cacheTask?.Wait();
                        // Compaction runs only when recoveryMax no longer equals its state as
                        // loaded.
                        if (!recoveryMax.Equals(initialMax))
                        {
                            Vacuum();
                        }

                        SetRefreshed(true);
                        // A cancellation that arrives after the work finished still ends as
                        // cancelled in the catch below, although IsRefreshed is already true.
                        ThrowIfCancelled();
                    }
                    catch (AggregateException aggregate)
                    {
                        // Task.Wait wraps worker exceptions in AggregateException, so cancellation
                        // is recognized here by checking the token rather than the exception type.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            operation.Info("ClientProcessBackupCancelled");
                            return;
                        }

                        SetRefreshingFailed(true);
                        // The predicate returns true for every inner exception, so Handle never
                        // rethrows; it logs the whole aggregate once per inner exception.
                        aggregate.Handle(inner =>
                        {
                            operation.Error(aggregate, "RecoveringIndexingException{Login}", credentialsProvider.Login);
                            return true;
                        });

                        lastError = aggregate.Message;
                    }
                    catch (ProtocolException exc)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            operation.Info("ClientProcessBackupCancelled");
                            return;
                        }

                        SetRefreshingFailed(true);
                        operation.Error(exc, "RecoveringIndexingException{Login}", credentialsProvider.Login);
                        // Uses the inner exception's message when there is one, otherwise fixed
                        // placeholder text.
                        lastError = exc.InnerException != null ? exc.InnerException.Message : "(Unknown error)";
                    }
                    catch (TaskCanceledException)
                    {
                        // TaskCanceledException derives from OperationCanceledException, so this
                        // specific catch comes first; neither cancellation path marks the refresh
                        // as failed or sets lastError.
                        operation.Info("ClientProcessBackupCancelled");
                    }
                    catch (OperationCanceledException)
                    {
                        operation.Info("ClientProcessBackupCancelled");
                    }
                    catch (Exception exc)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            operation.Info("ClientProcessBackupCancelled");
                            return;
                        }

                        SetRefreshingFailed(true);
                        operation.Error(exc, "RecoveringIndexingException{Login}", credentialsProvider.Login);
                        lastError = exc.Message;
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns for
                        // cancellation and download failure.
                        SetRefreshing(false);
                        mutex.ReleaseMutex();
                        FinishRefresh(lastError);
                    }
                }
            }
        }

        /// <summary>
        /// Under the database lock, the transaction is committed without any statements, and VACUUM
        /// is executed only after that commit, so it runs outside any transaction.
        /// </summary>
        private void Vacuum()
        {
            lock (databaseLock)
            {
                using (var connection = database.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    connection.Open(cancellationToken);
                    using (var transaction = connection.BeginTransaction())
                    {
                        command.CommandText = "VACUUM";
                        transaction.Commit();
                    }

                    command.ExecuteNonQuery();
                    return;
                }
            }
        }

        /// <summary>
        /// Removes data no longer backed by the server and returns the IDs of folders it deleted,
        /// or an empty set. In one transaction it drops versions of files whose VListPK is 0,
        /// deletes empty folders found through GetFolderChainIds, then drops versions whose VListPK
        /// has no DeltaFiles row. Callers may already hold databaseLock, which is re-entrant.
        /// </summary>
        private HashSet<long> CleanUp()
        {
            ThrowIfCancelled();
            var removed = new HashSet<long>();
            using (var operation = this.Operation())
            {
                lock (databaseLock)
                {
                    // Reporting 0 first lets subscribers see the cleanup phase start.
                    PublishProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpFiles, 0);
                    var fileIds = new List<long>();
                    using (var connection = database.NewConnection())
                    {
                        connection.Open(cancellationToken);
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "select ID from Files";
                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var id = (long)reader["ID"];
                                    fileIds.Add(id);
                                }
                            }
                        }

                        var distinctIds = fileIds.Distinct().ToArray();
                        operation.Info("Removing Files without versions. {0} Files Total.", distinctIds.Length);
                        var folderIds = GetFolderChainIds(connection, distinctIds);
                        operation.Info("Found {0} Files without versions to remove", distinctIds.Length);
                        ThrowIfCancelled();
                        // All three deletions commit together; a failure before Commit leaves none
                        // of them applied, because disposing an uncommitted transaction rolls it
                        // back.
                        using (var transaction = connection.BeginTransaction())
                        {
                            using (var deleteCommand = connection.CreateCommand())
                            {
                                deleteCommand.CommandText = "delete from Versions where FileID in (select ID from Files where VListPK = 0)";
                                deleteCommand.ExecuteNonQuery();
                            }

                            if (folderIds.Any())
                            {
                                removed = operation.Operation("Clean Up Directories Without Files", () => DeleteEmptyFolders(connection, folderIds));
                            }

                            operation.Info("Removing trimmed Orphaned Delta Entries");
                            using (var orphanCommand = connection.CreateCommand())
                            {

                                orphanCommand.CommandText = "delete from Versions where VListPK not in (select ID from DeltaFiles)";
                                orphanCommand.ExecuteNonQuery();
                            }

                            this.Operation("Cleaned up versions. {0}", () => transaction.Commit());
                        }
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// For each ID not yet seen, reads its Folders row and follows ParentID upward, recording a
        /// key per folder, until the parent ID is 0 or less or was already recorded. Returns every
        /// visited ID ordered by key descending, case-insensitively. For example, ID 7 whose parent
        /// is 3, whose parent is 0, yields keys for 7 and 3, and 0 itself is never read.
        /// </summary>
        private long[] GetFolderChainIds(IDbConnection connection, long[] ids)
        {
            var keys = new Dictionary<long, string>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select ID, ParentID, RootName, FolderPath from Folders where ID = @I";
                foreach (var id in ids)
                {
                    if (!keys.ContainsKey(id))
                    {
                        var current = id;
                        do
                        {
                            // The one command is reused; only its parameter value changes on each
                            // step up.
                            database.SetParameters(command, current);
                            using (var reader = command.ExecuteReader())
                            {
                                reader.Read();
                                var rootName = (string)reader["RootName"];
                                var folderPath = (string)reader["FolderPath"];
                                var parentId = (long)reader["ParentID"];
                                keys.Add(current, RecoveryRecord.GenerateFolderKey(rootName, folderPath));
                                current = parentId;
                                // Stopping at a known parent keeps shared ancestors from being
                                // read again and avoids adding a duplicate key.
                                if (keys.ContainsKey(parentId))
                                {
                                    break;
                                }
                            }
                        } while (current > 0);
                    }
                }
            }

            var orderedIds = keys.OrderByDescending(pair => pair.Value, StringComparer.InvariantCultureIgnoreCase).Select(pair => pair.Key).ToArray();
            return orderedIds;
        }

        /// <summary>
        /// Tries each folder ID in the given order with one delete that succeeds only for a folder
        /// with no files and no child folders, and returns the IDs actually removed. Order matters:
        /// a parent tried before its child stays, even if the child is removed afterwards.
        /// </summary>
        private HashSet<long> DeleteEmptyFolders(IDbConnection connection, IEnumerable<long> folderIds)
        {
            var throttler = new ExecutionThrottler(TimeSpan.FromMilliseconds(500));
            PublishProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories, 0);
            using (var operation = this.Operation())
            {
                var deleted = new HashSet<long>();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = @"
delete from Folders
where ID = ?
  and not exists (select ID from Files where FolderID = ?)
  and not exists (select ID from Folders where ParentID = ?)
";
                    var processed = 0;
                    foreach (var id in folderIds)
                    {
                        // The same ID fills all three parameters; a non-zero affected-row count
                        // means the folder was removed.
                        if (database.ExecuteNonQuery(command, id, id, id) > 0)
                        {
                            deleted.Add(id);
                        }

                        processed++;
                        // Progress goes through a throttler set to 500 ms, and the report after
                        // the loop delivers the final count whatever the throttler skipped.
                        throttler.Execute(() =>
                        {
                            PublishProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories, processed);
                            operation.Debug("Clean up folders done processing {0} directories out of {1}", processed, deleted.Count);
                        }, false);
                    }

                    PublishProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories, processed);
                    operation.Debug("Clean up folders done processing {0} directories out of {1}", processed, deleted.Count);
                }

                return deleted;
            }
        }

        /// <summary>
        /// Downloads recovery records in batches of batchSize, starting from recoveryMax's FileId
        /// and DeltaId, and saves each batch and persists the advanced marks before asking for the
        /// next. Returns false, with lastError set, when a batch call never succeeds or the server
        /// reports an error. Returns true once a batch comes back shorter than batchSize. The
        /// finished message and flag are published on every exit.
        /// </summary>
        private bool LoadRecoveryData(RecoveryMax recoveryMax, int batchSize)
        {
            using (var operation = this.Operation())
            {
                // The folder cache lives for the whole download, carrying folder IDs from batch to
                // batch, and is disposed when loading ends.
                using (var cache = LoadFolderCache())
                {
                    ThrowIfCancelled();
                    try
                    {
                        operation.Info("GetRecoveryDataHead{RecoveryBatchSize}", batchSize);
                        // The query returns at most one row, so this only shows whether Folders
                        // already has data; a non-zero value also seeds the running total reported
                        // as progress.
                        var total = (int)database.ExecuteCount("select 1 from Folders limit 1");
                        if (total > 0)
                        {
                            operation.Debug("UsingRecoveryCacheHasFolders{Count}", total);
                            PublishProgress(RecoveryServiceProgressMessage.OperationTypes.GettingRecoveryData, total);
                        }

                        int received;
                        do
                        {
                            ThrowIfCancelled();
                            using (var batchOperation = this.Operation("GetRecoveryDataBack{0}_{1}_{2}_{3}".F(recoveryMax.FileId, recoveryMax.DeltaId, credentialsProvider.Login, batchSize)))
                            {
                                received = 0;
                                var error = string.Empty;
                                var records = new string[0];
                                ResultCode? result = null;
                                var stopwatch = Stopwatch.StartNew();
                                var attempt = 0;
                                // Each batch gets its own retry budget, with a fresh stopwatch and
                                // attempt count.
                                while (CanRetry(stopwatch, attempt))
                                {
                                    try
                                    {
                                        // A successful call leaves the loop at once; any other
                                        // exception is logged and retried, except a cancellation,
                                        // which RethrowIfCancelled lets escape.
                                        result = AuthHelper.CallWithTokenRenew(credentials =>
                                        {
                                            var code = backupDataService.Channel.GetRecoveryData(recoveryMax.FileId, recoveryMax.DeltaId, credentials.Login, batchSize, out records, out error, null, credentials.AuthToken);
                                            code.ThrowIfInvalidToken();
                                            return code;
                                        }, credentialsProvider, cancellationToken);
                                        break;
                                    }
                                    catch (Exception exc)
                                    {
                                        RethrowIfCancelled(exc);
                                        attempt++;
                                        operation.Error(exc, $"Server call {attempt} attempt");
                                    }
                                }

                                // result stays null when every attempt threw, and that counts as a
                                // failure just like a bad code; with a null result the message
                                // ends with an empty description.
                                if (!result.HasValue || !result.Value.IsSuccess())
                                {
                                    var message = "Error in GetRecoveryData: " + result?.Description();
                                    batchOperation.Error(message);
                                    lastError = message;
                                    return false;
                                }

                                // A non-empty error text fails the refresh even when the result
                                // code reports success.
                                if (!string.IsNullOrEmpty(error))
                                {
                                    batchOperation.Error("Nothing returned from vak and changeset currently being used.", error);
                                    lastError = "Nothing returned from our server. Please check client log.";
                                    return false;
                                }

                                // Records and marks are written inside the database lock, so the
                                // deleted-files task and delete calls cannot interleave with a
                                // half-written batch.
                                if ((records?.Length ?? 0) > 0)
                                {
                                    received = records.Length;
                                    batchOperation.Debug("Have found {Length} in GetRecoveryData", received);
                                    lock (databaseLock)
                                    {
                                        SaveRecoveryRecords(records, cache);
                                        ThrowIfCancelled();
                                        // The marks are advanced from the first record of the
                                        // batch and saved at once, so a later failure or
                                        // cancellation keeps the progress of this batch.
                                        recoveryMax.ParseDeltaWithFileIds(records[0]);
                                        recoveryMax.Save();
                                        ThrowIfCancelled();
                                    }

                                    total += received;
                                    PublishProgress(RecoveryServiceProgressMessage.OperationTypes.GettingRecoveryData, total);
                                }
                            }

                            // Called after every batch, whether or not it carried records.
                            cache.ClearUnused();
                        }
                        while (received == batchSize);
                        return true;
                    }
                    finally
                    {
                        // Runs on success, failure and cancellation alike, so
                        // IsRecoveryDataFinished becomes true even when loading stopped early.
                        Events.PublishOnUIThread(new RecoveryServiceFinishedMessage(RecoveryServiceFinishedMessage.OperationTypes.GettingRecoveryData));
                        SetRecoveryDataFinished(true);
                    }
                }
            }
        }

        /// <summary>
        /// Lets cancellation exceptions escape the retry loop in LoadRecoveryData, while every
        /// other exception is left to be retried.
        /// </summary>
        private void RethrowIfCancelled(Exception exception)
        {
            if (exception is OperationCanceledException)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Allows another try while under 20 minutes have passed since the batch started and fewer
        /// than 10 attempts have failed. The check runs before each attempt, so an attempt that
        /// begins at 19 minutes may end past 20.
        /// </summary>
        private static bool CanRetry(Stopwatch stopwatch, int attempt)
        {
            return stopwatch.Elapsed < TimeSpan.FromMinutes(20) && attempt < 10;
        }

        /// <summary>
        /// Makes sure every distinct folder the records reference is in the cache, creating entries
        /// where needed. Folders are grouped by their case-insensitive key. When the cache already
        /// knows them all, the database is not touched. Otherwise each folder is looked up in the
        /// cache and then in Folders, walking up parent paths until some ancestor is found, and
        /// CreateFolderOrGet fills in what is missing below it.
        /// </summary>
        private void EnsureFolders(RecoveryRecord[] records, RecoveryDirectoryInfoCache cache)
        {
            using (var operation = this.Operation())
            {
                var folders = records
                    .GroupBy(record => RecoveryRecord.GenerateFolderKey(record.SysName, record.FolderPath), StringComparer.InvariantCultureIgnoreCase)
                    .Select(group => group.First())
                    .Select(record => Tuple.Create(record.SysName, record.FolderPath)).ToArray();
                ThrowIfCancelled();
                operation.Debug("CheckIfNeedCreateFolders_Folders{0}_Files{1}", folders.Length, records.Length);
                var uncached = cache.SelectUncached(folders);
                ThrowIfCancelled();
                operation.Debug("CheckIfNeedCreateFolders_UncachedFolders_{0}", uncached.Count);
                if (!uncached.Any())
                {
                    return;
                }

                using (var connection = database.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    connection.Open(cancellationToken);
                    command.CommandText = "select * from Folders where RootName = @r and FolderPath = @f";
                    // All grouped folders are walked here, not only the uncached ones; for a
                    // folder the cache already holds, the initial lookup skips the queries.
                    foreach (var folder in folders)
                    {
                        var path = folder.Item2;
                        try
                        {
                            cache.TryGetValue(folder.Item1, path, out RecoveryDirectoryInfo info);
                            while (info == null)
                            {
                                database.SetParameters(command, folder.Item1, path);
                                using (var reader = command.ExecuteReader())
                                {
                                    if (reader.Read())
                                    {
                                        var id = (long)reader["ID"];
                                        var parentId = (long)reader["ParentID"];
                                        info = new RecoveryDirectoryInfo(folder.Item1, path, id, parentId);
                                        cache.Add(info);
                                        break;
                                    }

                                    // Steps up to the parent path and checks the cache first; each
                                    // row found in the database is added to the cache, so later
                                    // folders under the same parent find it without a query.
                                    path = XPath.GetDirectoryName(path).TrimEnd('\\');
                                    cache.TryGetValue(folder.Item1, path, out info);
                                }

                                // An empty path means no ancestor was found in the cache or the
                                // database, so info stays null and the full path is created.
                                if (path.IsNullOrEmpty())
                                {
                                    break;
                                }
                            }

                            ThrowIfCancelled();
                            // A shorter stored path means only an ancestor was found, so the chain
                            // below it still has to be created.
                            if (info == null || info.FolderPath.Length < folder.Item2.Length)
                            {
                                cache.CreateFolderOrGet(folder.Item1, folder.Item2);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception exc)
                        {
                            // A failure on one folder is logged and the others continue;
                            // cancellation is rethrown above, so it still stops the batch.
                            operation.Error(exc, "Error checking for folder {0} not created", path.EscapeCharsForFormatting());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves one batch: parses each line into a RecoveryRecord, ensures its folders, writes new
        /// cache folders in one transaction, then writes the file rows in a second. A record whose
        /// folder or file insert fails is logged and skipped, and each transaction still commits
        /// the rows that succeeded.
        /// </summary>
        private void SaveRecoveryRecords(string[] lines, RecoveryDirectoryInfoCache cache)
        {
            using (var operation = this.Operation())
            {
                var records = lines.Select(line => new RecoveryRecord(line)).ToArray();
                EnsureFolders(records, cache);
                ThrowIfCancelled();
                using (var connection = database.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    connection.Open(cancellationToken);
                    command.CommandText = "insert or replace into Folders(ID, ParentID, RootName, FolderPath) select ?, ?, ?, ?";
                    command.Prepare();
                    using (var transaction = connection.BeginTransaction())
                    {
                        for (var index = 0; index < records.Length; index++)
                        {
                            try
                            {
                                var record = records[index];
                                // Folder entries created now, or left unsaved earlier, are written
                                // straight away and marked saved, so no entry is written twice.
                                cache.CreateFolderOrGet(record.SysName, record.FolderPath);
                                var unsaved = cache.EnumerateUnsaved.ToArray();
                                foreach (var info in unsaved)
                                {
                                    database.ExecuteNonQuery(command, info.Id, info.ParentId, info.SysName, info.FolderPath);
                                    cache.MarkAsSaved(info.Key);
                                }
                            }
                            catch (Exception exc)
                            {
                                operation.Error(exc, lines[index]);
                            }
                        }

                        transaction.Commit();
                    }
                }

                using (var connection = database.NewConnection())
                using (var fileCommand = connection.CreateCommand())
                {
                    connection.Open(cancellationToken);
                    fileCommand.CommandText = "insert or replace into Files(FolderID, VListPK, DeltaPK, FileDate, FileSizeKB, Filename) select ?, ?, ?, ?, ?, ?";
                    fileCommand.Prepare();
                    using (var fileTransaction = connection.BeginTransaction())
                    {
                        foreach (var record in records)
                        {
                            try
                            {
                                // The folder ID is looked up in the cache filled above; if that
                                // lookup or the insert fails, the record is logged and skipped.
                                database.ExecuteNonQuery(fileCommand, cache[record.SysName, record.FolderPath].Id, record.Vlistpk, record.Deltapk, record.FileDate, record.FileSizeKb, record.FileName);
                            }
                            catch (Exception exc)
                            {
                                Log.Error(exc, "Insert");
                            }
                        }

                        fileTransaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Brings DeletedFiles up to date. When Folders is empty, it only records the server's
        /// current maximum deleted ID and returns; otherwise it pages deleted IDs on a worker task.
        /// The finished message for deleted data is published on every exit, exceptions included.
        /// </summary>
        private async Task UpdateDeletedFilesAsync(RecoveryMax recoveryMax)
        {
            try
            {
                if (InitializeDeletedIdIfEmpty(recoveryMax))
                {
                    return;
                }

                var current = Operation.Current;
                ThrowIfCancelled();
                // The operation context is carried onto the worker, as in StartRefresh.
                var searchTask = Task.Run(() =>
                {
                    Operation.Current = current;
                    using (this.Operation(0L, "SearchingForDeletedItems"))
                    {
                        LoadDeletedFiles(recoveryMax);
                    }
                }, cancellationToken);
                await searchTask;
            }
            finally
            {
                Events.PublishOnUIThread(new RecoveryServiceFinishedMessage(RecoveryServiceFinishedMessage.OperationTypes.GettingDeletedData));
            }
        }

        /// <summary>
        /// Returns true when Folders has no rows, after fetching the server's maximum deleted-file
        /// ID and saving it as the starting DeleteId, so later passes page from that point. Returns
        /// false without a server call when folders exist.
        /// </summary>
        private bool InitializeDeletedIdIfEmpty(RecoveryMax recoveryMax)
        {
            using (var operation = this.Operation())
            {
                long count;
                // Read under the database lock because this can overlap with record saving.
                lock (databaseLock)
                {
                    count = database.ExecuteCount("select 1 from Folders limit 1");
                }

                if (count == 0L)
                {
                    var request = new GetMaxDeletedFileIdRequest();
                    // CallWithTokenRenew supplies current credentials; ThrowIfInvalidToken raises
                    // an invalid token as an exception inside this callback.
                    var result = AuthHelper.CallWithTokenRenew(credentials =>
                    {
                        request.UserName = credentials.Login;
                        request.Token = credentials.AuthToken;
                        var response = recoverService.Channel.GetMaxDeletedFileId(request);
                        operation.Debug("MaxDeletedFileID_{0}_{1}", response.Result.ToString(), response.Result.Message);
                        response.Result.ThrowIfInvalidToken();
                        return response;
                    }, credentialsProvider, cancellationToken);
                    recoveryMax.SetDeleteId(result.MaxDeletedFileId);
                    recoveryMax.Save();
                    operation.Info("ErrorGettingMaxDeleteFileID");
                    return true;
                }

                operation.Info("DeletedTableHasRecords");
                return false;
            }
        }

        /// <summary>
        /// Pages deleted-file IDs from recoveryMax.DeleteId with the configured batch size; each
        /// page is saved and DeleteId advanced through SaveDeletedFiles. Paging continues while
        /// pages come back full and the refresh is still running; for example, with a batch size of
        /// 1000, pages of 1000 and 300 take two calls.
        /// </summary>
        private void LoadDeletedFiles(RecoveryMax recoveryMax)
        {
            var total = 0;
            var hasMore = true;
            while (hasMore)
            {
                ThrowIfCancelled();
                using (var operation = this.Operation("GotNewDeletedOffset{0}_{1}_{2}".F(recoveryMax.DeleteId, credentialsProvider.Login, ApplicationSettings.RecoveryBatchSize)))
                {
                    // DeleteId is read again for each page, after the previous page advanced it.
                    var request = new GetDeletedListPagedRequest
                    {
                        DeletedFileDetailsStartId = recoveryMax.DeleteId,
                        PageSize = ApplicationSettings.RecoveryBatchSize
                    };
                    var result = AuthHelper.CallWithTokenRenew(credentials =>
                    {
                        request.UserName = credentials.Login;
                        request.Token = credentials.AuthToken;
                        var response = recoverService.Channel.GetDeletedListPaged(request);
                        operation.Debug("MaxDeletedFileID_{0}_{1}", response.Result.ToString(), response.Result.Message);
                        response.Result.ThrowIfInvalidToken();
                        return response;
                    }, credentialsProvider, cancellationToken);
                    SaveDeletedFiles(result, recoveryMax);
                    ThrowIfCancelled();
                    total += result.DeletedFilesIds.Count;
                    PublishProgress(RecoveryServiceProgressMessage.OperationTypes.GettingDeletedData, total);
                    hasMore = result.DeletedFilesIds.Count == ApplicationSettings.RecoveryBatchSize;
                    lock (databaseLock)
                    {
                        // Paging also stops once the refresh is no longer marked running, even if
                        // more pages remain.
                        hasMore = IsRefreshing && hasMore;
                    }
                }
            }
        }

        /// <summary>
        /// Stores one page of deleted IDs. A non-success code sets lastError and throws, failing
        /// the refresh; an empty page returns without touching DeleteId. Otherwise the IDs are
        /// inserted and DeleteId moved to the page's maximum, all under the database lock.
        /// </summary>
        private void SaveDeletedFiles(GetDeletedListPagedResult result, RecoveryMax recoveryMax)
        {
            ThrowIfCancelled();
            var deletedIds = result.DeletedFilesIds;
            if (result.Result.ResultCode != ResultCode.Success)
            {
                Operation.Current?.Error("Error in GetDeletedListPaged: {ServerErrorInfo} ResultCode {ErrorCode}", result.ServerErrorInfo, result.Result.ResultCode);
                lastError = "Delete data by time has been failed. Check client log for details";
                // Thrown on the worker task, this reaches Refresh wrapped in an AggregateException
                // through Wait.
                throw new VALSAFENException(lastError);
            }

            if (deletedIds.Count <= 0)
            {
                return;
            }

            ThrowIfCancelled();
            lock (databaseLock)
            {
                if (Log.IsDebugEnabled)
                {
                    Operation.Current?.Debug("DeletedFilesIdsGot_{0}", deletedIds.Count);
                }

                InsertDeletedFiles(deletedIds);
                ThrowIfCancelled();
                recoveryMax.SetDeleteId(result.MaxDeletedFileDetailsId);
                recoveryMax.Save();
            }
        }

        /// <summary>
        /// Writes file IDs to DeletedFiles in one transaction with a prepared statement. A failing
        /// insert is logged with its ID and skipped; a cancellation before the commit drops the
        /// whole batch, because the uncommitted transaction is rolled back on dispose.
        /// </summary>
        private void InsertDeletedFiles(IEnumerable<string> fileIds)
        {
            using (var connection = database.NewConnection())
            {
                connection.Open(cancellationToken);
                using (var transaction = connection.BeginTransaction())
                {
                    using (var command = connection.CreateCommand())
                    {
                        ThrowIfCancelled();
                        command.CommandText = "insert or replace into DeletedFiles(FileID) select ?";
                        command.Prepare();
                        foreach (var fileId in fileIds)
                        {
                            try
                            {
                                database.ExecuteNonQuery(command, fileId);
                            }
                            catch (Exception exc)
                            {
                                Log.Error(exc, fileId);
                            }
                        }
                    }

                    ThrowIfCancelled();
                    transaction.Commit();
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the folder cache used while saving records, and first migrates Folders when it
        /// lacks a ParentID column. Without migration, the cache is only constructed with the
        /// current maximum folder ID. With migration, indexes are dropped, every folder row is fed
        /// to the cache, all cached folders are written back in one transaction, and indexes are
        /// created again. The caller owns and disposes the returned cache, and foldersMigrated is
        /// set true on both paths.
        /// </summary>
        private RecoveryDirectoryInfoCache LoadFolderCache()
        {
            lock (databaseLock)
            {
                using (var operation = this.Operation())
                {
                    // repairMode is true when ParentID already exists, which skips the migration
                    // branch.
                    bool repairMode = operation.Operation("CheckIfNeedUpdateFolderPath", HasFolderParentIds);
                    var throttle = new ExecutionThrottler(TimeSpan.FromSeconds(2));
                    // The highest existing folder ID, or 0 for an empty table, is handed to the
                    // cache.
                    var maxId = database.ExecuteScalar<long>("select ifnull(max(ID), 0) from Folders");
                    RecoveryDirectoryInfoCache cacher;
                    if (repairMode)
                    {
                        cacher = new RecoveryDirectoryInfoCache(maxId, 50000, 10000);
                    }
                    else
                    {
                        cacher = new RecoveryDirectoryInfoCache(maxId, 50000, 10000);
                        operation.Info("MigrationStarted");
                        using (var connection = database.NewConnection())
                        using (var command = connection.CreateCommand())
                        {
                            operation.Info("Dropping Indexes");
                            connection.Open();
                            // Indexes are dropped before the bulk rewrite and created again after
                            // the commit.
                            command.CommandText = @"
drop index if exists Folders_Folders_Folderpath_index;
                                  drop index if exists Folders_Folders_Parentid_index;
                                  drop index if exists Folders_Folders_RootName_index;
                                  drop index if exists Folders_RootName_ParentID_FolderPath_Index;
                                  drop index if exists Folders_Folders_Searching_index;
                                  drop index if exists Folders_Folders_ID_index;
                                  drop index if exists Folders_index;";
                            command.ExecuteNonQuery();
                        }
                        operation.Operation("Fill in cache", fillOperation =>
                        {
                            var elems = 0L;
                            using (var connection = database.NewConnection())
                            using (var command = connection.CreateCommand())
                            {
                                connection.Open();
                                command.CommandText = "select RootName, FolderPath, ID, ParentID from Folders";
                                using (var reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        long id = (long)reader["ID"];
                                        string root = (string)reader["RootName"];
                                        string path = (string)reader["FolderPath"];
                                        var info = new RecoveryDirectoryInfo(root, path, id, -1);
                                        // Every existing row goes through AddRecursive; the
                                        // rewrite below writes back whatever cacher.Folders then
                                        // holds.
                                        cacher.AddRecursive(info);
                                        elems += 1;
                                        // Progress is logged through a throttler set to two
                                        // seconds, which the update loop below also uses.
                                        throttle.Execute(() => operation.Info("ElementsGot_{0}", elems), false);
                                    }
                                }
                            }

                            fillOperation.ItemsCount = elems;
                        });
                        using (var connection = database.NewConnection())
                        {
                            connection.Open();
                            using (var transaction = connection.BeginTransaction())
                            {
                                // Each folder is written with replace and marked saved, so the
                                // cache does not write it again later.
                                operation.Operation("Update Folders Table", () =>
                                {
                                    using (var command = connection.CreateCommand())
                                    {
                                        var currentElement = 0L;
                                        command.CommandText = "replace into Folders(RootName, ID, ParentID, FolderPath) select ?, ?, ?, ?";

                                        foreach (var elem in cacher.Folders)
                                        {
                                            database.ExecuteNonQuery(command, elem.SysName, elem.Id, elem.ParentId, elem.FolderPath);
                                            cacher.MarkAsSaved(elem.Key);
                                            currentElement += 1;
                                            throttle.Execute(() => operation.Info("FoldersUpdated_{0}", currentElement), false);
                                        }

                                        operation.Info("FoldersUpdated_{0}", currentElement);
                                    }
                                });
                                operation.Operation("Drop Old Index", () =>
                                {
                                    using (var command = connection.CreateCommand())
                                    {
                                        command.CommandText = "drop index if exists Folders_RootName_ParentID_FolderPath_Index;";
                                        command.ExecuteNonQuery();
                                    }
                                });
                                // The folder rewrite and the index drop commit together; index
                                // creation follows outside the transaction.
                                operation.Operation("Commit", () => transaction.Commit());
                            }

                            operation.Operation("Create Indexes", () =>
                            {
                                using (var command = connection.CreateCommand())
                                {
                                    command.CommandText = @"
create index Folders_Folders_RootName_index on Folders (RootName);
create index Folders_Folders_Folderpath_index on Folders (FolderPath);
create index Folders_RootName_ParentIDIndex on Folders (RootName, ParentID);
create index Folders_Folders_RootName_FolderPath_index on Folders (RootName, FolderPath);
create index Folders_Folders_ID_index on Folders (ID);
create index Folders_Folders_Searching_index on Folders (RootName, FolderPath, ID, ParentID);
";
                                    command.ExecuteNonQuery();
                                }
                            });
                        }
                    }

                    foldersMigrated = true;
                    return cacher;
                }
            }
        }

        /// <summary>
        /// A ParentID column in Folders is the marker for a migrated folder table.
        /// </summary>
        private bool HasFolderParentIds()
        {
            return database.ColumnExists("Folders", "ParentID");
        }

        /// <summary>
        /// Posts on the UI thread through the instance's event aggregator; callers pass a running
        /// total, not an increment.
        /// </summary>
        private void PublishProgress(RecoveryServiceProgressMessage.OperationTypes type, long count)
        {
            Events.PublishOnUIThread(new RecoveryServiceProgressMessage(type, count));
        }

        /// <summary>
        /// Publishes the overall finished message with the error text (null on success), clears the
        /// cancellation source, and under refreshLock signals and drops the completion event so
        /// that StopRefresh resumes. The null check keeps a second call from signalling again.
        /// </summary>
        private void FinishRefresh(string error)
        {
            Events.PublishOnUIThread(new RecoveryServiceFinishedMessage(RecoveryServiceFinishedMessage.OperationTypes.All, error));
            SetCancellationSource(null);
            lock (refreshLock)
            {
                if (refreshDone != null)
                {
                    refreshDone.Set();
                    refreshDone = null;
                }

                SetRefreshing(false);
            }
        }
    }
}
