/*
 * Keeps a local recovery database for one account in step with the backup server, and deletes
 * folders, files and old file versions from it on request. StartRefresh runs RefreshImpl on a
 * background task under a machine-wide named mutex. RefreshImpl loads the saved RecoveryMax
 * position and pulls recovery records in batches, saving folders first and then files. Alongside
 * this it pages deleted-file ids into DeletedFilesTemp; CleanDbFromDeletedFilesAndFolders then
 * removes those files and any folders left empty, deepest first. Database writes are serialised on
 * _lockSave, the running flag and the stop event are guarded by _lockRefresh, and progress and
 * completion go out through Events. If the Folders table has no folderParentId column, it is
 * rebuilt before any refresh or delete uses it.
 */
using Alphaleonis.Win32.Filesystem;
using Caliburn.Micro;
using RecoveryMax = DorbeVex.Client.Library.Core.Recovery.RecoveryMax;
using Operations;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere.Exceptions;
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

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Instances are created only through Get, so there is one RecoveryService per login. That
    /// instance's state, cancellation source and stop event are shared by every caller that passes
    /// the same account.
    /// </summary>
    public class RecoveryService: Logged
    {
        private const string RefreshWasCancelledMessage = "Refresh GRD was cancelled.";
        /// <summary>
        /// The key is the login, compared case-insensitively, so "User" and "user" get the same
        /// instance. No code in this class removes entries, so an instance lives for the rest of
        /// the process.
        /// </summary>
        private static readonly Dictionary<string, RecoveryService> Instances = new Dictionary<string, RecoveryService>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// SetRefreshingMutex waits up to this long for another refresh to release the mutex, then
        /// throws TimeoutException.
        /// </summary>
        private static readonly TimeSpan MutexTimeout = TimeSpan.FromHours(1);

        private readonly ICredentialsProvider _credentialsProvider;
        private IWebService<IBackupDataService> _backupDataService;
        /// <summary>
        /// This is passed to wb.Init for both service channels at the start of each refresh. A null
        /// value is allowed through unchanged.
        /// </summary>
        private readonly int? _retryAttempts;
        /// <summary>
        /// Every call to Get overwrites this. A later Get with another database redirects an
        /// existing instance, including one that is refreshing.
        /// </summary>
        private IDatabase _recoverDb;
        /// <summary>
        /// This lock guards the running check in StartRefresh and StopRefresh and the reset of
        /// _recoveryEvent and IsRefreshing in OnFinish.
        /// </summary>
        private readonly object _lockRefresh = new object();
        /// <summary>
        /// This lock serialises writes to the recovery database between the background refresh and
        /// the public delete methods. C# locks are re-entrant, so the nested take in DeleteFolders,
        /// where CheckAndAddParentIdToFoldersTable locks again, does not deadlock.
        /// </summary>
        private readonly object _lockSave = new object();
        /// <summary>
        /// A new event is made for each refresh. OnFinish sets it once and then clears it, and
        /// StopRefresh awaits it to learn that the run has ended.
        /// </summary>
        private AsyncAutoResetEvent _recoveryEvent;
        private IWebService<IRecover> _recoveryService;
        private ILocalBackupManager _localBackupManager;
        /// <summary>
        /// Because the mutex is named, every instance (every login) and every process that opens
        /// the same name shares it. Only one refresh can hold it at a time.
        /// </summary>
        private const string MutexName = "RecoveryServiceDbMutex";
        /// <summary>
        /// Failure paths fill this and OnFinish publishes it. It stays null for a successful or
        /// cancelled run.
        /// </summary>
        private string _errorMessage;
        private CancellationToken _token = CancellationToken.None;
        private CancellationTokenSource _cts;

        /// <summary>
        /// The setter keeps _token matched to the current source. Setting null, as OnFinish does,
        /// switches _token to CancellationToken.None, so ThrowIfCancelled stops throwing once a run
        /// has finished.
        /// </summary>
        private CancellationTokenSource Cts
        {
            get => _cts;
            set
            {
                _token = value?.Token ?? CancellationToken.None;
                _cts = value;
            }
        }

        /// <summary>
        /// StartRefresh sets this to true before starting the task. RefreshImpl's finally and
        /// OnFinish set it back to false.
        /// </summary>
        public bool IsRefreshing { get; private set; }

        /// <summary>
        /// This becomes true only after a full refresh pass. Nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool IsRefreshed { get; private set; }

        /// <summary>
        /// RefreshImpl clears this at the start of each run and sets it only for errors that are
        /// not cancellations. A false return from HandleRecoveryData leaves it false and reports
        /// only through _errorMessage.
        /// </summary>
        public bool IsRefreshingFailed { get; private set; }

        private bool IsGrdAlive => IsRefreshing;

        public IEventAggregator Events { get; }

        /// <summary>
        /// RefreshImpl resets this to false, and HandleRecoveryData's finally sets it to true, even
        /// when the batches failed.
        /// </summary>
        public bool IsRecoveryDataFinished { get; private set; }
        
        /// <summary>
        /// This is true once Folders has the folderParentId column. The three delete methods test
        /// it and run the table conversion first when it is false.
        /// </summary>
        private bool _isConvertationCompleted;

        /// <summary>
        /// The constructor is reached only from Get, on the first request for a login.
        /// </summary>
        private RecoveryService(Account account, IDatabase recoverDb, int? retryAttempts)
        {
            Guard.AgainstNull(account, "account");
            // This is a process-wide setting: it raises the per-host HTTP connection limit for
            // every connection the process makes, not only this service's.
            ServicePointManager.DefaultConnectionLimit = 100;
            _recoverDb = recoverDb ?? DB.DB.Recover();
            _retryAttempts = retryAttempts;
            _credentialsProvider = new CredentialsProvider(account);
            Events = new EventAggregator();
            // The column is checked against the database given at construction. A later Get that
            // swaps _recoverDb does not re-check it.
            _isConvertationCompleted = HaveFolderParentIdColumn();
        }

        /// <summary>
        /// Returns the cached instance for the login, creating it on first use. retryAttempts
        /// matters only at creation. recoverDb is applied again on every call, and null falls back
        /// to DB.DB.Recover(). This overload does not touch _localBackupManager, so a manager set
        /// earlier through the other overload stays in use.
        /// </summary>
        public static RecoveryService Get(Account account, IDatabase recoverDb = null, int? retryAttempts = 10)
        {
            Guard.AgainstNull(account, "account");
            if (!Instances.TryGetValue(key: account.Login, value: out RecoveryService service))
            {
                service = new RecoveryService(account, recoverDb, retryAttempts);
                Instances.Add(key: account.Login, value: service);
            }

            service._recoverDb = recoverDb ?? DB.DB.Recover();
            return service;
        }
        /// <summary>
        /// Same as the overload above, but it also replaces _localBackupManager, and null is
        /// accepted. When a manager is set, RefreshImpl builds its cache alongside the refresh.
        /// </summary>
        public static RecoveryService Get(Account account, ILocalBackupManager localBackupManager, IDatabase recoverDb = null, int? retryAttempts = 10)
        {
            Guard.AgainstNull(account, "account");
            if (!Instances.TryGetValue(key: account.Login, value: out RecoveryService service))
            {
                service = new RecoveryService(account, recoverDb, retryAttempts);
                Instances.Add(key: account.Login, value: service);
            }

            service._recoverDb = recoverDb ?? DB.DB.Recover();
            service._localBackupManager = localBackupManager;
            return service;
        }
        /// <summary>
        /// Opens the named mutex and waits for it. An AbandonedMutexException means the previous
        /// owner's thread ended without releasing it, but ownership still passes to this thread, so
        /// the lock counts as taken. The caller must call ReleaseMutex on the same thread, because
        /// a Mutex is owned by a thread. RefreshImpl does this in its finally on the thread that
        /// acquired it.
        /// </summary>
        private static Mutex SetRefreshingMutex()
        {
            var m = new Mutex(false, MutexName);
            bool lockWasTaken;
            try
            {
                lockWasTaken = m.WaitOne(MutexTimeout);
            }
            catch (AbandonedMutexException ex)
            {
                lockWasTaken = true;
                SysLog.Warn(ex);
            }

            if (!lockWasTaken)
            {
                throw new TimeoutException();
            }

            return m;
        }
        
        /// <summary>
        /// Runs a refresh and blocks the calling thread until it ends. Only a thrown exception
        /// causes a retry, for example one wrapped by Wait, such as a mutex timeout. A run that
        /// finishes but sets IsRefreshingFailed breaks out at once. With maxAttempts 3 and all
        /// attempts throwing, there are three tries with a sleep after each, including the last,
        /// and the result is false. If a refresh is already running, StartRefresh returns at once
        /// and the flag read is the previous run's.
        /// </summary>
        public static bool TryRefresh(Account account, TimeSpan retryAfter, int maxAttempts = 3)
        {
            Guard.AgainstNull(account, nameof(account));
            var attempts = 0;
            var isRefreshingFailed = false;

            do
            {
                try
                {
                    var recoveryService = RecoveryService.Get(account: account);
                    recoveryService.StartRefresh().Wait();
                    isRefreshingFailed = recoveryService.IsRefreshingFailed;
                }
                catch (Exception)
                {
                    isRefreshingFailed = true;
                    attempts++;
                    Thread.Sleep(retryAfter);
                    continue;
                }
                break;
            } 
            while (attempts < maxAttempts);
            
            return !isRefreshingFailed;
        }

        /// <summary>
        /// Reads the dates that RefreshBackupDates stored. Cast&lt;DateTime&gt; throws
        /// InvalidCastException if the provider returns the column as anything other than a boxed
        /// DateTime.
        /// </summary>
        public DateTime[] BackupDates()
        {
            return _recoverDb
                .ExecuteQuery("SELECT backupDate FROM BackupDates;")
                .Select(item => item["backupDate"])
                .Cast<DateTime>()
                .ToArray();
        }

        /// <summary>
        /// Removes each given folder and every folder below it, with their files, from the
        /// database. Ancestors that become empty are then removed too. The result holds the ids of
        /// those emptied folders together with the requested folder ids. An empty list returns
        /// early, but only after the conversion check and the size reset. If any unit has no root,
        /// the call returns an empty set before deleting anything.
        /// </summary>
        public HashSet<long> DeleteFolders(List<DataUnit> folders)
        {
            Guard.AgainstNull(folders, nameof(folders));
            // The empty using block runs the conversion for its side effect and disposes the cache
            // it returns straight away.
            if (!_isConvertationCompleted)
                using (CheckAndAddParentIdToFoldersTable())
                {
                }
            ResetDirectoriesSizes(folders);
            if (folders.Count == 0)
                return new HashSet<long>(); 
            
            var foldersForParentIdDictionary = new List<object>();
            lock (_lockSave)
            {
                using (var c = _recoverDb.NewConnection())
                using (var com = c.CreateCommand())
                {
                    com.CommandText =
                        @"SELECT folderId FROM Folders WHERE sysName = ? AND folderPath LIKE ?";
                    c.Open(_token);
                    foreach (var dataUnit in folders)
                    {
                        // Only positive ids are added directly. An id of 0 marks a root in
                        // CollectSortedRootsFromUnits, and the folder's descendants are still
                        // found by path below.
                        if (dataUnit.ID > 0)
                            foldersForParentIdDictionary.Add(dataUnit.ID);
                        var rootDir = dataUnit.RootRoot();
                        if (rootDir == null)
                            return new HashSet<long>();
                        var pathRelative = dataUnit.PathRelative(rootDir);
                        // For example, a relative path "Docs\Work\" becomes "Docs\Work\%". This
                        // matches "Docs\Work\a" and "Docs\Work\a\b" but not "Docs\Workshop". The
                        // folder itself comes in through its ID above.
                        var pattern = $@"{pathRelative.TrimEnd(Path.DirectorySeparatorChar)}\%";
                        foreach (var r in _recoverDb.ExecuteReader(com, rootDir.Name, pattern)
                                .Select(r => r["folderId"]))
                        {
                            foldersForParentIdDictionary.Add(r);
                        }
                    }
                }
                if (foldersForParentIdDictionary.Count == 0)
                    return new HashSet<long>();
                var v = new StringBuilder();
                var parameters = new List<object>();
                // Ids are flushed in chunks of 500 placeholders. With 1,200 ids, the flush at
                // i=500 sends 0–499 and the one at i=1000 sends 500–999. The final call after the
                // loop sends 1000–1199.
                for (var i = 0; i < foldersForParentIdDictionary.Count; i++)
                {
                    if (i % 500 == 0 && i > 0)
                    {
                        // Each chunk runs as two separate statements with no surrounding
                        // transaction, so chunks already sent stay deleted if a later one fails.
                        DeleteFolderImpl(sql: v.ToString().TrimEnd(','), parameters: parameters.ToArray());
                        v = new StringBuilder();
                        parameters = new List<object>();
                    }
                    v.Append("?,");
                    parameters.Add(foldersForParentIdDictionary[i]);
                }
                if (parameters.Count > 0)
                    DeleteFolderImpl(sql: v.ToString().TrimEnd(','), parameters.ToArray());
                // Includes the deleted folders themselves and their ancestors, ordered so that
                // children come before parents. Only ancestors whose folders have gone are removed
                // by CleanDbFromEmptyFolders.
                var folderRootsForParentIdDictionary = CollectSortedRootsFromUnits(folders, includeEndLevel: true);
                HashSet<long> emptyFoldersId;
                using (var c = _recoverDb.NewConnection())
                {
                    c.Open(_token);
                    using (var transaction = c.BeginTransaction())
                    {
                        emptyFoldersId = CleanDbFromEmptyFolders(c, folderRootsForParentIdDictionary);
                        transaction.Commit();
                    }
                }
                // The requested ids are added even though their rows were already deleted above,
                // so the caller gets every affected id in one set.
                foreach (var deleteFolder in folders)
                {
                    if (!emptyFoldersId.Contains(deleteFolder.ID))
                        emptyFoldersId.Add(deleteFolder.ID);
                }

                return emptyFoldersId;
            }
        }
        
        /// <summary>
        /// Walks each folder's Parent() chain up to the first ancestor with ID 0, which is treated
        /// as the root. It collects the folder, if includeEndLevel is set, and the ancestors in
        /// between, keyed by id. A folder with no ID-0 ancestor is skipped. The result is sorted by
        /// key in descending order. CleanDbFromEmptyFolders relies on this order to visit a child
        /// before its parent, so a parent emptied by its child's removal is removed in the same
        /// pass.
        /// </summary>
        private long[] CollectSortedRootsFromUnits(IEnumerable<DataUnit> endLevelFolders, bool includeEndLevel)
        {
            var folders = new Dictionary<long, string>();
            foreach (var endLevelFolder in endLevelFolders)
            {
                var current = endLevelFolder;
                var chain = new List<DataUnit>();
                if (includeEndLevel)
                    chain.Add(endLevelFolder);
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

                if (root == null)
                    continue;

                foreach (var unit in chain)
                {
                    // Once an id has been seen, the rest of this chain, its ancestors, was already
                    // added from an earlier folder, so the walk stops instead of skipping.
                    if (folders.ContainsKey(unit.ID))
                        break;
                    var pathRelative = unit.PathRelative(root);
                    var key = RecoveryRecord.GenerateFolderKey(sysName: root.Name, folderPath: pathRelative);
                    folders.Add(unit.ID, key);
                }
            }

            return folders
                .OrderByDescending(item => item.Value)
                .Select(item => item.Key)
                .ToArray();
        }

        /// <summary>
        /// sql is the placeholder list, such as "?,?,?", with one value in parameters for each.
        /// Files are removed first, then the Folders rows.
        /// </summary>
        private void DeleteFolderImpl(string sql, object[] parameters)
        {
            _recoverDb.ExecuteNonQuery($"DELETE FROM Files WHERE folderId IN ({sql})", parameters: parameters);
            _recoverDb.ExecuteNonQuery($"DELETE FROM Folders WHERE folderId IN ({sql})", parameters: parameters);
        }

        /// <summary>
        /// Deletes every version of each file by passing the FileID of each version to the
        /// DeletedFilesTemp path. This is the same path that server-side deletions go through.
        /// </summary>
        public HashSet<long> DeleteFiles(IReadOnlyCollection<DataUnit> files)
        {
            Guard.AgainstNull(files, "files");
            if (!_isConvertationCompleted)
                using (CheckAndAddParentIdToFoldersTable()) { }
            ResetDirectoriesSizes(files);
            var fileVersions = files
                .SelectMany(item => item.Versions().Select(item1 => item1.FileID))
                .ToArray();

            return DeleteOldVersions(fileVersions);
        }

        /// <summary>
        /// Like DeleteFiles, but only the OldVersions of each file are queued, so the current
        /// version stays. Distinct removes duplicate ids within one file.
        /// </summary>
        public HashSet<long> DeleteOldVersions(IReadOnlyCollection<DataUnit> files)
        {
            Guard.AgainstNull(files, "files");
            if (!_isConvertationCompleted)
                using (CheckAndAddParentIdToFoldersTable()) { }

            ResetDirectoriesSizes(files);

            var fileVersions = files
                .SelectMany(item => item.OldVersions().Select(item1 => item1.FileID).Distinct());

            return DeleteOldVersions(fileVersions);
        }

        /// <summary>
        /// Resets the cached size of each unit and of every RecoveryDirectory above it, up to the
        /// top of the Parent() chain. An ancestor shared by several units is reset once for each
        /// unit.
        /// </summary>
        private void ResetDirectoriesSizes(IEnumerable<DataUnit> units)
        {
            foreach (var unit in units)
            {
                var item = unit;

                do
                {
                    if (item is RecoveryDirectory dir)
                    {
                        dir.ResetSize();
                    }

                    item = item.Parent();
                }
                while (item != null);
            }
        }

        /// <summary>
        /// The lock spans both steps, so rows this call puts in DeletedFilesTemp are consumed by
        /// its own cleanup before a refresh can write there again. The cleanup checks _token, so
        /// while a refresh is running, cancelling that refresh also makes this call throw.
        /// </summary>
        private HashSet<long> DeleteOldVersions(IEnumerable<string> fileVersions)
        {
            lock (_lockSave)
            {
                FillDeletedFilesTable(fileVersions);
                return CleanDbFromDeletedFilesAndFolders();
            }
        }

        /// <summary>
        /// The returned task is discarded, so any exception it ends with is not observed by the
        /// caller.
        /// </summary>
        public void StartRefreshWithoutWaiting(IWebBinding wb = null)
        {
            _ = StartRefresh(wb: wb);
        }
        /// <summary>
        /// Returns at once if a refresh is already running on this instance. Otherwise it sets up a
        /// new cancellation source and stop event and runs RefreshImpl on a background task,
        /// copying the caller's Operation.Current into it so the task's logging nests under the
        /// caller's operation.
        /// </summary>
        public async Task StartRefresh(IWebBinding wb = null)
        {
            lock (_lockRefresh)
            {
                if (IsGrdAlive)
                {
                    Log.Info("GRD is already running.");
                    return;
                }
            }

            IsRefreshing = true;
            _errorMessage = null;
            // Cts is assigned before the task is created, so the _token passed to StartNew and
            // read throughout RefreshImpl belongs to this run.
            Cts = new CancellationTokenSource();
            _recoveryEvent = new AsyncAutoResetEvent();
            var parentOp = Operation.Current;
            // RefreshImpl runs entirely on this task's thread, which also takes and releases the
            // named mutex. A Mutex must be released by the thread that owns it.
            var refreshTask = Task.Factory.StartNew(() =>
            {
                Operation.Current = parentOp;
                RefreshImpl(wbObj: wb);
            }, cancellationToken: _token);
            try
            {
                await refreshTask;
            }
            catch (Exception)
            {
                // A task cancelled before it started, or a mutex wait that timed out, never
                // reaches RefreshImpl's finally, so the end is reported here.
                OnFinish(_errorMessage);
                throw;
            }
        }

        /// <summary>
        /// Returns false when no refresh is running. Otherwise it requests cancellation and waits
        /// for OnFinish to set _recoveryEvent. Exceptions thrown by cancellation callbacks are
        /// ignored. With throwOnFirstException false, every callback still runs before any
        /// exception is raised.
        /// </summary>
        public async Task<bool> StopRefresh()
        {
            lock (_lockRefresh)
            {
                if (!IsGrdAlive)
                {
                    return false;
                }

                try
                {
                    Cts.Cancel(throwOnFirstException: false);
                }
                catch (Exception)
                {
                }
            }

            await _recoveryEvent.WaitOne();
            return true;
        }

        /// <summary>
        /// Once OnFinish has cleared Cts, _token is CancellationToken.None and this never throws.
        /// </summary>
        private void ThrowIfCancelled()
        {
            _token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Performs one full refresh while holding the named mutex. Every exit path, including the
        /// early returns from the catch blocks, passes through the finally, which clears
        /// IsRefreshing, releases the mutex and calls OnFinish. Cancellation of any kind is logged
        /// as information and leaves IsRefreshingFailed false.
        /// </summary>
        private void RefreshImpl(object wbObj)
        {
            using (var op = this.Operation())
            using (var mutex = SetRefreshingMutex())
            {
                _errorMessage = null;
                IsRefreshingFailed = false;
                IsRecoveryDataFinished = false;
                // When no binding is passed, or the object is not an IWebBinding, the default
                // WS.Binding is used.
                IWebBinding wb = wbObj as IWebBinding ?? WS.Binding;
                try
                {
                    ThrowIfCancelled();
                    var parentOp = Operation.Current;
                    // When a local backup manager is set, its cache is built alongside the whole
                    // refresh. It is waited on only after the cleanup step.
                    var localBackupTask = _localBackupManager != null 
                        ? Task.Run(() =>
                        {
                            Operation.Current = parentOp;
                            using (this.Operation("Create cache of Local Backup"))
                                _localBackupManager.TryCreateCache(_token);
                        }, _token) 
                        : null;
                    // The position is loaded twice. HandleRecoveryData and HandleDeletedData
                    // advance startRecord and save it, while endRecord keeps the starting values.
                    // At the end, RefreshBackupDates runs only when the two no longer compare
                    // equal.
                    var startRecord = RecoveryMax.Load(_recoverDb);
                    var endRecord = RecoveryMax.Load(_recoverDb);
                    _recoveryService = wb.Init<IRecover>(_retryAttempts);
                    _backupDataService = wb.Init<IBackupDataService>(_retryAttempts);

                    // Not awaited yet. CheckForCleanSync runs synchronously on this thread before
                    // the first await, so it counts Files before any new batch is stored. The
                    // paged download then runs on the thread pool alongside HandleRecoveryData,
                    // and both share startRecord.
                    var taskDeletedFiles = HandleDeletedData(startRecord);

                    // On a false return, the finally still releases the mutex and publishes the
                    // error through OnFinish.
                    if (!HandleRecoveryData(max: startRecord, batchSize: ApplicationSettings.RecoveryBatchSize))
                    {
                        return;
                    }

                    // Wait rethrows a failure from the deleted-data task as an AggregateException,
                    // which the first catch handles.
                    taskDeletedFiles.Wait();

                    // A second pass picks up deletions made while the batches were loading. On a
                    // new database, the first pass saw zero files and only stored the server's
                    // current maximum deleted id. This pass sees the saved files and pages on from
                    // that id.
                    HandleDeletedData(startRecord).Wait();

                    // Removes the files listed in DeletedFilesTemp by both passes and then the
                    // folders left empty.
                    CleanDbFromDeletedFilesAndFolders();
                    localBackupTask?.Wait();

                    if (!startRecord.Equals(endRecord))
                    {
                        RefreshBackupDates();
                    }
                    // IsRefreshed is set before the last check, so a cancel that arrives here is
                    // logged as a cancellation while IsRefreshed stays true.
                    IsRefreshed = true;
                    ThrowIfCancelled();
                }
                catch (AggregateException ex)
                {
                    if (_token.IsCancellationRequested)
                    {
                        op.Info(RefreshWasCancelledMessage);
                        return;
                    }
                    IsRefreshingFailed = true;
                    ex.Handle(x =>
                    {
                        op.Error(ex, "While running GRD for [{0}]", _credentialsProvider.Login);
                        return true;
                    });
                    _errorMessage = ex.Message;
                }
                catch (ProtocolException protEx)
                {
                    if (_token.IsCancellationRequested)
                    {
                        op.Info(RefreshWasCancelledMessage);
                        return;
                    }

                    IsRefreshingFailed = true;
                    op.Error(protEx, "While running GRD for [{0}]", _credentialsProvider.Login);
                    _errorMessage = protEx.InnerException?.Message
                                        ?? "Communication error. Try to refresh again later.";
                }
                catch (TaskCanceledException)
                {
                    op.Info(RefreshWasCancelledMessage);
                }
                catch (OperationCanceledException)
                {
                    op.Info(RefreshWasCancelledMessage);
                }
                catch (Exception ex)
                {
                    if (_token.IsCancellationRequested)
                    {
                        op.Info(RefreshWasCancelledMessage);
                        return;
                    }
                    IsRefreshingFailed = true;
                    op.Error(ex, "While running GRD for [{0}]", _credentialsProvider.Login);
                    _errorMessage = ex.Message;
                }
                finally
                {
                    // This runs after the early returns in the catch blocks too, so a cancelled
                    // run still releases the mutex and signals StopRefresh through OnFinish.
                    IsRefreshing = false;
                    mutex.ReleaseMutex();
                    OnFinish(_errorMessage);
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the whole BackupDates table from the distinct calendar dates in Files, inside
        /// one transaction, so readers see either the old set or the new one.
        /// </summary>
        private void RefreshBackupDates()
        {
            lock (_lockSave)
            {
                using (var c = _recoverDb.NewConnection())
                using (var com = c.CreateCommand())
                {
                    c.Open(_token);
                    using (var transaction = c.BeginTransaction())
                    {
                        com.CommandText = @"
DELETE FROM BackupDates;
INSERT INTO BackupDates
    SELECT DISTINCT date(fileDate) AS backupDate FROM Files;";
                        com.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the ids queued in DeletedFilesTemp. It first finds the folders holding those
        /// files and expands them to their ancestor chains. Then, in one transaction, it deletes
        /// the files, deletes the folders that became empty (deepest first), and empties
        /// DeletedFilesTemp. Returns the ids of the folders it deleted. With an empty temp table,
        /// it finds nothing and returns an empty set.
        /// </summary>
        private HashSet<long> CleanDbFromDeletedFilesAndFolders()
        {
            ThrowIfCancelled();

            var folderRootsSortedInternal = new HashSet<long>();
            using (var op = this.Operation())
            {
                lock (_lockSave)
                {
                    OnProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpFiles, 0);
                    var targetfoldersSql = new List<long>();
                    // ReSharper disable once InconsistentlySynchronizedField
                    using (var connection = _recoverDb.NewConnection())
                    {
                        connection.Open(_token);
                        using (var com = connection.CreateCommand())
                        {
                            com.CommandText = @"
SELECT fld.folderId FROM Folders fld
WHERE 
    fld.folderId IN (
        SELECT DISTINCT(folderId) FROM Files fl 
            WHERE fl.vlistpk IN (SELECT vlistpk FROM DeletedFilesTemp))
ORDER BY (fld.folderPath) DESC;";
                            using (var reader = com.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // The cast requires the provider to return folderId as a boxed
                                    // Int64, and it throws otherwise.
                                    var c1 = (long) reader["folderId"];
                                    targetfoldersSql.Add(c1);
                                }
                            }
                        }

                        var targetFolders = targetfoldersSql
                            .Distinct()
                            .ToArray();
                        op.Info("Found {0} folder(s) containing deleted files.", targetFolders.Length);
                        // The ancestor lookup runs on the same connection before the transaction
                        // starts, so it reads the folder tree as it stands before anything is
                        // deleted.
                        var folderRootsSorted = CollectSortedRootsFromDataBase(connection, targetFolders);
                        op.Info("Found {0} total folder(s) (including paths to root) to check for cleanup.",
                            folderRootsSorted.Length);
                        ThrowIfCancelled();
                        using (var transaction = connection.BeginTransaction())
                        {
                            using (var com = connection.CreateCommand())
                            {
                                com.CommandText = @"DELETE FROM Files WHERE vlistpk IN (SELECT vlistpk FROM DeletedFilesTemp);";
                                com.ExecuteNonQuery();
                            }
                            // Folder cleanup shares the transaction with the file delete above.
                            // This matters because folders become empty only once their files are
                            // gone inside this transaction.
                            if (folderRootsSorted.Any())
                            {
                                folderRootsSortedInternal = op.Operation("Checking all affected folders and delete empty",
                                    () => CleanDbFromEmptyFolders(connection, folderRootsSorted));
                            }
                            
                            op.Info("Clean temp folder");
                            using (var com = connection.CreateCommand())
                            {
                                com.CommandText = @"DELETE FROM DeletedFilesTemp;";
                                com.ExecuteNonQuery();
                            }
                            
                            this.Operation("Commiting transaction", () =>
                            {
                                transaction.Commit();
                            });
                        }
                    }
                }
                return folderRootsSortedInternal;
            }
        }
        /// <summary>
        /// For each folder, it follows folderParentId upward, one query per step. It stops when the
        /// parent id is not positive or the parent has already been recorded. For example, with
        /// 7→3→1→0 it records 7, 3 and 1. A later folder 9 whose parent is 3 adds only 9. The ids
        /// come back ordered by key, descending and case-insensitive.
        /// </summary>
        private long[] CollectSortedRootsFromDataBase(IDbConnection connection, long[] endLevelFolders)
        {
            var folderMetaInfo = new Dictionary<long, string>();
            using (var com = connection.CreateCommand())
            {
                com.CommandText = @"
SELECT sysName, folderPath, folderParentId FROM Folders
WHERE folderId = ?";
                foreach (var folderId in endLevelFolders)
                {
                    // A folder already reached as some other folder's ancestor has had its whole
                    // chain recorded, so it is skipped.
                    if (folderMetaInfo.ContainsKey(folderId))
                    {
                        continue;
                    }
                    var currentFolderId = folderId;
                    do
                    {
                        var sName = "";
                        var fPath = "";
                        var pFolderId = 0L;
                        
                        _recoverDb.SetParameters(com, currentFolderId);
                        using (var reader = com.ExecuteReader())
                        {
                            reader.Read();
                            sName = (string)reader["sysName"];
                            fPath = (string)reader["folderPath"];
                            pFolderId = (long)reader["folderParentId"];
                        }

                        folderMetaInfo.Add(currentFolderId, RecoveryRecord.GenerateFolderKey(sysName: sName, folderPath: fPath));
                        currentFolderId = pFolderId;
                        if (folderMetaInfo.ContainsKey(pFolderId))
                        {
                            break;
                        }
                    }
                    while (currentFolderId > 0);
                }
            }

            return folderMetaInfo
                .OrderByDescending(item => item.Value, StringComparer.InvariantCultureIgnoreCase)
                .Select(item => item.Key)
                .ToArray();
        }

        /// <summary>
        /// Deletes each folder in the given order if it has no child folder and no file, and
        /// returns the ids it deleted. rootThatNotEmpty holds those deleted ids. The order matters:
        /// with A holding only an empty B, the order B, A deletes both. The order A, B deletes only
        /// B, because A still has a child when it is tested.
        /// </summary>
        private HashSet<long> CleanDbFromEmptyFolders(IDbConnection connection, IEnumerable<long> sortedFolders)
        {
            // Progress and debug output go out at most once per 500 ms during the loop, plus one
            // final report after it.
            var notifier = new ExecutionThrottler(TimeSpan.FromMilliseconds(500));
            OnProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories, 0);
            using (var op = this.Operation())
            {
                var rootThatNotEmpty = new HashSet<long>();
                using (var com = connection.CreateCommand())
                {
                    com.CommandText =
                        @"
DELETE FROM Folders WHERE folderId IN (
    SELECT folderId FROM Folders fld 
    WHERE 
        fld.folderId = ? AND
        NOT EXISTS(SELECT folderId FROM Folders fld1 WHERE fld1.folderParentId = ? LIMIT 1) AND
        NOT EXISTS(SELECT folderId FROM Files fl WHERE fl.folderId = ? LIMIT 1));";
                    var processed = 0;
                    foreach (var folderId in sortedFolders)
                    {
                        // The same id fills all three placeholders: the folder, the parent match
                        // for its children, and the folder of its files.
                        if (_recoverDb.ExecuteNonQuery(commandObject: com, folderId, folderId,
                            folderId) > 0)
                        {
                            rootThatNotEmpty.Add(folderId);
                        }

                        processed++;
                        notifier.Execute(() =>
                        {
                            OnProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories, processed);
                            op.Debug("Processed: {0} folders, deleted: {1}", processed, rootThatNotEmpty.Count);
                        });
                    }
                    OnProgress(RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories, processed);
                    op.Debug("Processed: {0} folders, deleted: {1}", processed, rootThatNotEmpty.Count);
                }

                return rootThatNotEmpty;
            }
        }

        /// <summary>
        /// Downloads recovery records in batches starting from max's file and delta position. Each
        /// batch is saved along with the advanced position, and the loop repeats while a batch
        /// comes back full. With batchSize 1000, replies of 1000, 1000 and 437 give three requests.
        /// An exact multiple costs one extra empty request. Returns false with _errorMessage set on
        /// a bad server reply. The finally publishes the finished message and sets
        /// IsRecoveryDataFinished on every exit.
        /// </summary>
        private bool HandleRecoveryData(RecoveryMax max, int batchSize)
        {
            using (var op = this.Operation())
            using (var cache = CheckAndAddParentIdToFoldersTable())
            {
                ThrowIfCancelled();
                try
                {
                    op.Info("Batch size = [{0}]", batchSize);
                    int recoveryRecordsCount;
                    // Rows already stored are counted first, so progress continues from them
                    // instead of starting again at zero.
                    int processedCount = (int) _recoverDb.ExecuteCount("Files");
                    if (processedCount > 0)
                    {
                        op.Debug("Found [{0}] existing GRD records in the database", processedCount);
                        OnProgress(RecoveryServiceProgressMessage.OperationTypes.GettingRecoveryData, processedCount);
                    }
                    do
                    {
                        ThrowIfCancelled();
                        using (var opBatch = this.Operation(
                            $"GetRecoveryData: ([{max.FileId}], [{max.DeltaId}], [{_credentialsProvider.Login}], [{batchSize}])"))
                        {
                            recoveryRecordsCount = 0;
                            string errorMessage = string.Empty;
                            string[] recoveryData = new string[0];
                            ResultCode? result = null;
                            var sw = Stopwatch.StartNew();
                            var retries = 0;
                            // A batch request is retried until it succeeds, until 10 attempts have
                            // failed, or until 20 minutes have passed. Cancellation is rethrown by
                            // HandleException and ends the whole method. If every try fails,
                            // result stays null and the error path below handles it.
                            while (CanContinue(sw, retries))
                            {
                                try
                                {
                                    result = AuthHelper.CallWithTokenRenew(cp =>
                                    {
                                        var r = _backupDataService.Channel.GetRecoveryData(
                                            fileListID: max.FileId,
                                            deltaID: max.DeltaId,
                                            userName: cp.Login,
                                            maxRowCount: batchSize,
                                            recoveryData: out recoveryData,
                                            errorMessage: out errorMessage,
                                            password: null, token: cp.AuthToken);
                                        r.ThrowIfInvalidToken();
                                        return r;
                                    }, _credentialsProvider, _token, "HandleRecoveryData");
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    HandleException(ex);
                                    retries++;
                                    op.Error(ex, string.Format("Error occurred while loading the GRD batch. Retries: {0}", retries));
                                }
                            }

                            // When result is null, result?.Description() is null, and
                            // concatenating it leaves just the fixed text.
                            if (!result.HasValue || !result.Value.IsSuccess())
                            {
                                var message =
                                    "Unexpected server response while getting recovery data. Please contact support or try again later.\r\n" +
                                    result?.Description();

                                opBatch.Error(message);
                                _errorMessage = message;
                                return false;
                            }

                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                opBatch.Error("Server response : [{0}]", errorMessage);
                                _errorMessage =
                                    "Unexpected server response while getting recovery data. Please contact support or try again later.";

                                return false;
                            }

                            if (recoveryData?.Length > 0)
                            {
                                recoveryRecordsCount = recoveryData.Length;
                                opBatch.Debug("Received [{0}] recovery records", recoveryRecordsCount);
                                // The records and the position derived from recoveryData[0] are
                                // stored under one lock, so a delete call cannot interleave
                                // between them.
                                lock (_lockSave)
                                {
                                    SaveRecoveryDataToDb(recoveryRecords: recoveryData, cache: cache);
                                    ThrowIfCancelled();
                                    max.ParseDeltaWithFileIds(recoveryRecord: recoveryData[0]);
                                    max.Save();
                                    ThrowIfCancelled();
                                }

                                processedCount += recoveryRecordsCount;
                                OnProgress(RecoveryServiceProgressMessage.OperationTypes.GettingRecoveryData, processedCount);
                            }
                        }

                        // After each batch, the cache is trimmed through ClearUnused.
                        cache.ClearUnused();
                    }
                    while (recoveryRecordsCount == batchSize);

                    return true;
                }
                finally
                {
                    Events.PublishOnUIThread(
                        new RecoveryServiceFinishedMessage(RecoveryServiceFinishedMessage.OperationTypes.GettingRecoveryData));
                    IsRecoveryDataFinished = true;
                }
            }
        }

        /// <summary>
        /// Only cancellation escapes the retry loop. OperationCanceledException and its subclasses
        /// are rethrown, and every other exception returns here so the loop can try again.
        /// </summary>
        private void HandleException(Exception ex)
        {
            switch (ex)
            {
                case OperationCanceledException canceledEx:
                    throw canceledEx;
            }
        }
        /// <summary>
        /// This is checked before each attempt, so an attempt started just before the 20-minute
        /// mark may still run past it.
        /// </summary>
        private static bool CanContinue(Stopwatch sw, int retries)
        {
            return sw.Elapsed < TimeSpan.FromMinutes(20) && retries < 10;
        }

        /// <summary>
        /// Makes sure the cache has an entry for the folder of every record. Records are grouped by
        /// folder key. For a folder missing from the cache, the database is searched for the path,
        /// then its parent, and so on up until a row is found or the path runs out. For example,
        /// "A\B\C" with only "A" stored loads "A" into the cache. Because "A" is shorter than
        /// "A\B\C", CreateFolderOrGet then creates the missing levels in the cache.
        /// </summary>
        private void CacheFolders(RecoveryRecord[] recoveryRecords, RecoveryDirectoryInfoCache cache)
        {
            using (var op = this.Operation())
            {
                var foldersToCache = recoveryRecords
                    .GroupBy(item => RecoveryRecord.GenerateFolderKey(item.SysName, item.FolderPath),
                        StringComparer.InvariantCultureIgnoreCase)
                    .Select(item => item.First())
                    .Select(item => Tuple.Create(item.SysName, item.FolderPath))
                    .ToArray();

                ThrowIfCancelled();

                op.Debug("{0} unique folder(s) from {1} record(s) was founded", foldersToCache.Length,
                    recoveryRecords.Length);

                var uncachedFolders = cache.SelectUncached(foldersToCache);
                ThrowIfCancelled();

                op.Debug("{0} uncached folder(s) was founded", uncachedFolders.Count);

                // When every folder is already cached, no connection is opened.
                if (uncachedFolders.Any())
                {
                    // ReSharper disable once InconsistentlySynchronizedField
                    using (var connection = _recoverDb.NewConnection())
                    using (var selectCommand = connection.CreateCommand())
                    {
                        connection.Open(_token);
                        selectCommand.CommandText =
                            @"SELECT folderId, folderParentId FROM Folders WHERE sysName = ? and folderPath = ?;";
                        foreach (var folder in foldersToCache)
                        {
                            var folderPath = folder.Item2;

                            try
                            {
                                cache.TryGetValue(sysName: folder.Item1, folderPath, out RecoveryDirectoryInfo info);

                                while (info == null)
                                {
                                    _recoverDb.SetParameters(selectCommand, folder.Item1, folderPath);
                                    using (var reader = selectCommand.ExecuteReader())
                                    {
                                        if (reader.Read())
                                        {
                                            var folderId = (long) reader["folderId"];
                                            var folderParentId = (long) reader["folderParentId"];
                                            info = new RecoveryDirectoryInfo(folder.Item1, folderPath, folderId,
                                                folderParentId);
                                            cache.Add(info);
                                            break;
                                        }

                                        // Moves up one level and retries the cache before the next
                                        // query. Trailing backslashes are trimmed so the parent
                                        // path matches the form stored in the cache.
                                        folderPath = XPath.GetDirectoryName(folderPath).TrimEnd('\\');
                                        cache.TryGetValue(sysName: folder.Item1, folderPath, out info);
                                    }

                                    if (folderPath.IsNullOrEmpty())
                                        break;
                                }

                                ThrowIfCancelled();

                                if (info == null || info.FolderPath.Length < folder.Item2.Length)
                                {
                                    cache.CreateFolderOrGet(sysName: folder.Item1, folderPath: folder.Item2);
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                op.Error(ex, "An error occured on processing '{0}' path", folderPath.EscapeCharsForFormatting());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the raw records, fills the folder cache, and then writes in two separate
        /// transactions: first the folders the cache holds as unsaved, then the file rows that
        /// point at them through cache ids. A record that fails is logged and skipped, and each
        /// transaction still commits. So folders stay committed even if the file step fails.
        /// </summary>
        private void SaveRecoveryDataToDb(string[] recoveryRecords, RecoveryDirectoryInfoCache cache)
        {
            using (var op = this.Operation())
            {
                var records = recoveryRecords.Select(item => new RecoveryRecord(item)).ToArray();
                CacheFolders(records, cache);

                ThrowIfCancelled();

                using (var connection = _recoverDb.NewConnection())
                using (var insertFolders = connection.CreateCommand())
                {
                    connection.Open(_token);
                    insertFolders.CommandText =
                        "INSERT INTO Folders (folderId, folderParentId, sysName, folderPath) VALUES (?, ?, ?, ?)";
                    insertFolders.Prepare();

                    using (var transaction = connection.BeginTransaction())
                    {
                        for (var i = 0; i < records.Length; i++)
                        {
                            try
                            {
                                var item = records[i];
                                // CreateFolderOrGet may queue the folder and any missing ancestors
                                // as unsaved. ToArray takes a snapshot because MarkAsSaved changes
                                // the set that EnumerateUnsaved reads while the rows are being
                                // written.
                                cache.CreateFolderOrGet(sysName: item.SysName, folderPath: item.FolderPath);
                                foreach (var folder in cache.EnumerateUnsaved.ToArray())
                                {
                                    _recoverDb.ExecuteNonQuery(
                                        commandObject: insertFolders,
                                        folder.Id,
                                        folder.ParentId,
                                        folder.SysName,
                                        folder.FolderPath);
                                    cache.MarkAsSaved(key: folder.Key);
                                }
                            }
                            catch (Exception ex)
                            {
                                op.Error(ex, recoveryRecords[i]);
                            }
                        }

                        transaction.Commit();
                    }
                }

                using (var connection = _recoverDb.NewConnection())
                using (var insertFilesCmd = connection.CreateCommand())
                {
                    connection.Open(_token);
                    insertFilesCmd.CommandText =
                        "INSERT INTO Files (folderId, vlistpk, deltapk, fileDate, fileSize, fileName) VALUES (?,?,?,?,?,?)";
                    insertFilesCmd.Prepare();

                    using (var transactionFiles = connection.BeginTransaction())
                    {
                        foreach (var item in records)
                        {
                            try
                            {
                                // The folder id comes from the cache indexer. A record whose
                                // folder is not there throws, is logged, and is left out.
                                _recoverDb.ExecuteNonQuery(
                                    commandObject: insertFilesCmd,
                                    cache[item.SysName, item.FolderPath].Id,
                                    item.Vlistpk,
                                    item.Deltapk,
                                    item.FileDate,
                                    item.FileSizeKb,
                                    item.FileName);
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex, "Inserting RecoveryRecord to Database");
                            }
                        }

                        transactionFiles.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// CheckForCleanSync runs on the caller's thread. Only the paged download moves to the
        /// thread pool. The finished message for deleted data is published on every exit, including
        /// a skipped clean sync, a failure and a cancellation.
        /// </summary>
        private async Task HandleDeletedData(RecoveryMax max)
        {
            try
            {
                if (CheckForCleanSync(max))
                    return;
                var parentOp = Operation.Current;

                ThrowIfCancelled();
                await Task.Run(() =>
                {
                    Operation.Current = parentOp;
                    using (this.Operation())
                        RunHandleDeletedDataPaged(max);
                }, _token);
            }
            finally
            {
                Events.PublishOnUIThread(new RecoveryServiceFinishedMessage(RecoveryServiceFinishedMessage.OperationTypes.GettingDeletedData));
            }
        }

        /// <summary>
        /// When Files is empty, it records the server's current maximum deleted-file id as the
        /// position and returns true, so the deletion list up to that point is not downloaded for
        /// an empty table. Otherwise it returns false and deletions are paged from the saved
        /// position.
        /// </summary>
        private bool CheckForCleanSync(RecoveryMax max)
        {
            using (var op = this.Operation())
            {
                long filesCount;
                lock (_lockSave)
                {
                    // ReSharper disable once InconsistentlySynchronizedField
                    filesCount = _recoverDb.ExecuteCount("Files");
                }

                if (filesCount == 0)
                {
                    var request = new GetMaxDeletedFileIdRequest();
                    var maxDeletedIdResult =
                    AuthHelper.CallWithTokenRenew(cp =>
                    {
                        // The request is filled inside the callback so that each call uses the
                        // login and token passed in.
                        request.UserName = cp.Login;
                        request.Token = cp.AuthToken;

                        var r = _recoveryService.Channel.GetMaxDeletedFileId(request);
                        op.Debug("Server returned result {0} {1}", r.Result, r.Result.Message);

                        r.Result.ThrowIfInvalidToken();
                        return r;

                    }, _credentialsProvider, _token, "CheckForCleanSync");


                    max.SetDeleteId(maxDeletedIdResult.MaxDeletedFileId);
                    max.Save();
                    op.Info("Current Sync is clean. Updating of the deleted data will be skipped.");
                    return true;
                }

                op.Info("Current Sync is not clean. Deleted data will be synced.");
                return false;
            }
        }

        /// <summary>
        /// Downloads deleted-file ids page by page from max.DeleteId until a page comes back short
        /// or the refresh has stopped. With a page size of 1000, replies of 1000 and 250 mean two
        /// requests. A page with a failed result throws out of HandleDeletedDataPage and ends the
        /// loop.
        /// </summary>
        private void RunHandleDeletedDataPaged(RecoveryMax max)
        {
            var processed = 0;
            var hasNext = true;
            while (hasNext)
            {
                ThrowIfCancelled();
                using (var opDeleting =
                    this.Operation(
                        $"GetDeletedListPaged: ([{max.DeleteId}], [{_credentialsProvider.Login}], [{ApplicationSettings.RecoveryBatchSize}])"))
                {
                    var request = new GetDeletedListPagedRequest
                    {
                        DeletedFileDetailsStartId = max.DeleteId,
                        PageSize = ApplicationSettings.RecoveryBatchSize
                    };
                    var deletedFiles =
                    AuthHelper.CallWithTokenRenew<GetDeletedListPagedResult>(cp =>
                    {
                        request.UserName = cp.Login;
                        request.Token = cp.AuthToken;

                        var r = _recoveryService.Channel.GetDeletedListPaged(request);

                        opDeleting.Debug("Server returned result {0} {1}", r.Result, r.Result.Message);

                        r.Result.ThrowIfInvalidToken();
                        return r;
                    }, _credentialsProvider, _token, "RunHandleDeletedDataPaged");
                        
                        HandleDeletedDataPage(deletedFilesPage: deletedFiles, max: max);
                    
                    ThrowIfCancelled();
                    processed += deletedFiles.DeletedFilesIds.Count;
                    OnProgress(RecoveryServiceProgressMessage.OperationTypes.GettingDeletedData, processed);
                    // A full page means more may follow. The IsRefreshing check below also stops
                    // paging once the refresh has finished or been reset by OnFinish.
                    hasNext = (deletedFiles.DeletedFilesIds.Count == ApplicationSettings.RecoveryBatchSize);
                    lock (_lockSave)
                    {
                        hasNext &= IsRefreshing;
                    }
                }
            }
        }

        /// <summary>
        /// Throws VALSAFENException when the page result is not Success, after setting
        /// _errorMessage. When the page has ids, they are stored and DeleteId is advanced to the
        /// page's MaxDeletedFileDetailsId. An empty page leaves the position unchanged.
        /// </summary>
        private void HandleDeletedDataPage(GetDeletedListPagedResult deletedFilesPage, RecoveryMax max)
        {
            ThrowIfCancelled();
            var list = deletedFilesPage.DeletedFilesIds;
            if (deletedFilesPage.Result.ResultCode != ResultCode.Success)
            {
                Operation.Current?.Error(
                    "Error getting deleted data. [{0}], [{1}] ",
                    deletedFilesPage.ServerErrorInfo,
                    deletedFilesPage.Result.ResultCode);
                _errorMessage =
                    "Unexpected server response while getting deleted files. Please contact support or try again later.";
                throw new VALSAFENException(_errorMessage);
            }

            if (list.Count > 0)
            {
                ThrowIfCancelled();
                lock (_lockSave)
                {
                    if(Log.IsDebugEnabled)
                        Operation.Current?.Debug(
                            "Received [{0}] deleted files ids. Saving to DeletedFilesTemp.", 
                            list.Count);
                    
                    FillDeletedFilesTable(list);
                    ThrowIfCancelled();
                    // The position is saved only after the ids have been committed to
                    // DeletedFilesTemp, so a failure in between makes the next refresh request
                    // those ids again.
                    max.SetDeleteId(deletedFilesPage.MaxDeletedFileDetailsId);
                    max.Save();
                }
            }
        }

        /// <summary>
        /// Inserts the ids in one transaction. The enumerable is consumed inside the transaction,
        /// so a lazy sequence such as the one from DeleteOldVersions is evaluated here. An id that
        /// fails to insert is logged and skipped. A cancellation before Commit disposes the
        /// transaction uncommitted, so none of the ids are kept.
        /// </summary>
        private void FillDeletedFilesTable(IEnumerable<string> deletedList)
        {
            using (var connection = _recoverDb.NewConnection())
            {
                connection.Open(_token);
                using (var transaction = connection.BeginTransaction())
                using (var insertCmd = connection.CreateCommand())
                {
                    ThrowIfCancelled();
                    insertCmd.CommandText = "INSERT INTO DeletedFilesTemp (vlistpk) VALUES (?)";
                    insertCmd.Prepare();

                    foreach (var id in deletedList)
                    {
                        try
                        {
                            _recoverDb.ExecuteNonQuery(commandObject: insertCmd, id);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, id);
                        }
                    }

                    ThrowIfCancelled();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Returns a folder cache sized by the highest rowid in Folders, and the caller must
        /// dispose it. If folderParentId is missing, it first rebuilds Folders. It loads every row
        /// into the cache, writes them with parent ids to Folders_PID, replaces the old table and
        /// its indexes in one transaction, and then runs VACUUM. Runs under _lockSave and sets
        /// _isConvertationCompleted on both branches.
        /// </summary>
        private RecoveryDirectoryInfoCache CheckAndAddParentIdToFoldersTable()
        {
            lock (_lockSave)
            {
                using (var op = this.Operation())
                {
                    var isConversionCompleted = op.Operation("Check for have FolderParentId column",
                        HaveFolderParentIdColumn);

                    var notifier = new ExecutionThrottler(TimeSpan.FromSeconds(2));

                    long cacheCapacity =
                        _recoverDb.ExecuteScalar<long>("SELECT MAX(rowid) FROM Folders;");
                    RecoveryDirectoryInfoCache cache;
                    if (isConversionCompleted)
                    {
                        // This branch returns the empty cache sized to the table. The conversion
                        // branch builds the same cache and then fills it with every folder.
                        cache = new RecoveryDirectoryInfoCache(maxFolderRowId: cacheCapacity, cleanThreshold: 50000,
                            cleanTo: 10000);
                    }
                    else
                    {
                        cache = new RecoveryDirectoryInfoCache(maxFolderRowId: cacheCapacity, cleanThreshold: 50000,
                            cleanTo: 10000);

                        op.Info("Converting Folders table to a new structure");

                        using (var connection = _recoverDb.NewConnection())
                        using (var createCommand = connection.CreateCommand())
                        {
                            op.Info("Creating temp folder");
                            // These connections are opened without the token, so cancelling a
                            // refresh does not stop the conversion partway.
                            connection.Open();
                            createCommand.CommandText = @"
CREATE TABLE IF NOT EXISTS Folders_PID (
    sysName NVARCHAR COLLATE NOCASE NOT NULL,
    folderId INTEGER PRIMARY KEY NOT NULL,
    folderParentId INTEGER NOT NULL,
    folderPath  NVARCHAR COLLATE NOCASE NOT NULL);
DELETE FROM Folders_PID;";
                            createCommand.ExecuteNonQuery();
                        }

                        op.Operation("Loading folders from database", subOp =>
                        {
                            long count = 0;
                            using (var connection = _recoverDb.NewConnection())
                            using (var selectCmd = connection.CreateCommand())
                            {
                                connection.Open();
                                // Sorting by sysName and then path puts a parent path such as "A"
                                // before its descendants such as "A\B".
                                selectCmd.CommandText = "SELECT * FROM Folders ORDER BY sysName, folderPath;";
                                using (var reader = selectCmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        var folderId = (long) reader["folderId"];
                                        var sysName = (string) reader["sysName"];
                                        var folderPath = (string) reader["folderPath"];

                                        var folderInfo = new RecoveryDirectoryInfo(sysName: sysName,
                                            folderPath: folderPath, id: folderId,
                                            parentId: -1);

                                        // Every row is passed with parentId -1. The parent ids
                                        // written to Folders_PID are taken from cache.Folders
                                        // after loading.
                                        cache.AddRecursive(folderInfo: folderInfo);
                                        count++;
                                        notifier.Execute(() => op.Info("Loaded: {0} rows", count));
                                    }
                                }
                            }

                            subOp.ItemsCount = count;
                        });

                        using (var connection = _recoverDb.NewConnection())
                        {
                            connection.Open();
                            using (var transaction = connection.BeginTransaction())
                            {
                                op.Operation("Filling temp table", () =>
                                {
                                    using (var insertCmd = connection.CreateCommand())
                                    {
                                        long count = 0;
                                        insertCmd.CommandText =
                                            "INSERT INTO Folders_PID (sysName, folderId, folderParentId, folderPath) VALUES (?, ?, ?, ?);";
                                        foreach (var folder in cache.Folders)
                                        {
                                            _recoverDb.ExecuteNonQuery(commandObject: insertCmd, folder.SysName,
                                                folder.Id, folder.ParentId, folder.FolderPath);
                                            cache.MarkAsSaved(folder.Key);
                                            count++;
                                            notifier.Execute(() => op.Info("Added: {0} rows", count));
                                        }

                                        op.Info("Added: {0} rows", count);
                                    }
                                });

                                op.Operation("Replacing old Folders table", () =>
                                {
                                    using (var replaceCmd = connection.CreateCommand())
                                    {
                                        // SQLite compares table names case-insensitively, so
                                        // "folders" drops the Folders table. The indexes are
                                        // created on the renamed table, plus one on Files.vlistpk.
                                        replaceCmd.CommandText = @"
DROP TABLE folders;
ALTER TABLE Folders_PID RENAME TO Folders;
CREATE INDEX IF NOT EXISTS idx_Folders_sysName_folderPath ON Folders(sysName, folderPath);
CREATE INDEX IF NOT EXISTS idx_Folders_folderId ON Folders(folderId);
CREATE INDEX IF NOT EXISTS idx_Folders_folderParentId ON Folders(folderParentId);
CREATE INDEX IF NOT EXISTS idx_Files_vlistpk ON Files (vlistpk);";
                                        replaceCmd.ExecuteNonQuery();
                                    }
                                });

                                op.Operation("Commiting changes", () => { transaction.Commit(); });
                            }

                            // VACUUM cannot run inside a transaction, so it runs after the commit
                            // on the same connection.
                            op.Operation("Executing VACUUM", () =>
                            {
                                using (var vacuumCmd = connection.CreateCommand())
                                {
                                    vacuumCmd.CommandText = @"VACUUM;";
                                    vacuumCmd.ExecuteNonQuery();
                                }
                            });
                        }
                    }

                    _isConvertationCompleted = true;
                    return cache;
                }
            }
        }

        private bool HaveFolderParentIdColumn()
        {
            return _recoverDb.ColumnExists(tableName: "Folders", columnName: "folderParentId");
        }

        /// <summary>
        /// PublishOnUIThread hands the message to subscribers on the UI thread, not the worker
        /// thread that reports it.
        /// </summary>
        private void OnProgress(RecoveryServiceProgressMessage.OperationTypes operationType, long progress)
        {
            Events.PublishOnUIThread(new RecoveryServiceProgressMessage(operationType, progress));
        }

        /// <summary>
        /// Publishes the overall finished message with any error, clears the cancellation source,
        /// and wakes StopRefresh. If it is called twice for one run, the message is published
        /// twice, but the event is set only once because it is cleared after Set.
        /// </summary>
        private void OnFinish(string error = null)
        {
            Events.PublishOnUIThread(new RecoveryServiceFinishedMessage(RecoveryServiceFinishedMessage.OperationTypes.All,
                error));
            // After this, _token is CancellationToken.None, so checks in later delete calls no
            // longer see this run's cancellation.
            Cts = null;
            lock (_lockRefresh)
            {
                if (_recoveryEvent != null)
                {
                    _recoveryEvent.Set();
                    _recoveryEvent = null;
                }

                IsRefreshing = false;
            }
        }
    }
}
