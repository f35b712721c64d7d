/*
 * Deletes backed-up folders and files from the cloud backup server and then clears matching local
 * bookkeeping: the recovery service's records, an optional local backup server, the protect
 * repository and the backup cache. Delete runs folders first and files second. Folders are grouped
 * by their system root and sent as server-side jobs that are polled until they complete. Files are
 * sent in batches of version IDs. Counters shared by both phases feed the Progress and Finish
 * events, and folder IDs that the recovery service reports as removed build up in one dictionary
 * that callers read afterwards.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Utils.Rc;

#endregion

namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    /// <summary>
    /// Meant to run one Delete per instance. The counters are reset by each phase, but the
    /// deleted-directories dictionary and the broken-local-backup flag are never cleared.
    /// </summary>
    public sealed class DeleteProcessor : IDeleteProcessor
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog<DeleteProcessor>();
        /// <summary>
        /// Base polling interval in milliseconds. The polling loops grow their wait from this
        /// value.
        /// </summary>
        private const int Sec = 1000;

        private readonly ICredentialsProvider _credentialsProvider;
        private readonly ILocalBackupManager _localBackupManager;

        /// <summary>
        /// Keyed by DataUnit.ID, so a folder reached from several deleted units is stored only
        /// once.
        /// </summary>
        private readonly Dictionary<long, DataUnit> _deletedEmptyDirectories = new Dictionary<long, DataUnit>();
        private readonly DataUnit[] _files;
        private readonly DataUnit[] _folders;
        private readonly string _localMachineName;
        private readonly NetworkConnectionSet _networkConnectionSet;
        private readonly IProtectRepository _protectRepository;
        private readonly RecoveryService _recoveryService;
        private int _deletedFilesCount;
        private int _deletedFoldersCount;
        /// <summary>
        /// Set after the first exception from the local backup server during file deletion. Later
        /// file batches then skip the local server for the rest of this instance's life.
        /// </summary>
        private bool _isLocalBackupServerBroken;
        /// <summary>
        /// Counts the folders actually queued by GetBySystems, after system roots are expanded to
        /// their children. It is reported only in Progress; Finish reports the raw selection count.
        /// </summary>
        private int _foldersTotal;

        public event FinishDeleteHandler Finish;
        public event DeleteProgressHandler Progress;

        /// <summary>
        /// With this overload the repository is required, so the protect-repository cleanup can run
        /// for folders and files on the current system. The input is split once into containers and
        /// non-containers.
        /// </summary>
        public DeleteProcessor(string localMachineName, DataUnit[] dataUnits,
            IProtectRepository protectRepository)
        {
            Guard.AgainstNull(dataUnits, "dataUnits");
            Guard.AgainstNullOrEmpty(localMachineName, "localMachineName");
            Guard.AgainstNull(protectRepository, "protectRepository");

            _protectRepository = protectRepository;
            _localMachineName = localMachineName;
            _credentialsProvider = new CredentialsProvider(Global.Account);

            _folders = Array.FindAll(dataUnits, unit => unit.IsContainer);
            _files = Array.FindAll(dataUnits, unit => !unit.IsContainer);
            _recoveryService = RecoveryService.Get(Global.Account);
        }

        /// <summary>
        /// Leaves the protect repository, network connections and local backup manager null, so
        /// only the server delete, recovery-service and cache steps run. The null-conditional
        /// OpenCleaner calls and the null checks below rely on this.
        /// </summary>
        public DeleteProcessor(string localMachineName, DataUnit[] dataUnits)
        {
            Guard.AgainstNullOrEmpty(localMachineName, "localMachineName");
            Guard.AgainstNull(dataUnits, "dataUnits");

            _localMachineName = localMachineName;
            _credentialsProvider = new CredentialsProvider(Global.Account);

            _folders = Array.FindAll(dataUnits, unit => unit.IsContainer);
            _files = Array.FindAll(dataUnits, unit => !unit.IsContainer);
            _recoveryService = RecoveryService.Get(Global.Account);
        }

        /// <summary>
        /// Adds drive-to-UNC mapping, so protect-repository paths are stored in UNC form when a
        /// mapped drive matches.
        /// </summary>
        public DeleteProcessor(string localMachineName, DataUnit[] dataUnits, NetworkConnectionSet networkConnections,
            IProtectRepository protectRepository)
            : this(localMachineName, dataUnits, protectRepository)
        {
            _networkConnectionSet = networkConnections;
        }

        /// <summary>
        /// Also enables deletion on the local backup server, but only for units whose system name
        /// matches the local machine.
        /// </summary>
        public DeleteProcessor(string localMachineName, DataUnit[] dataUnits,
            ILocalBackupManager localBackupManager,
            NetworkConnectionSet networkConnections, IProtectRepository protectRepository)
            : this(localMachineName, dataUnits, protectRepository)
        {
            _networkConnectionSet = networkConnections;
            _localBackupManager = localBackupManager;
        }

        public IEnumerable<DataUnit> DeletedEmptyDirectories
        {
            // Returns the dictionary's live value collection, so it reflects later additions and
            // is complete only once Delete has returned.
            get { return _deletedEmptyDirectories.Values; }
        }

        public void Delete()
        {
            Delete(false);
        }

        /// <summary>
        /// oldVersionsOnly affects only the file phase; selected folders are always removed in
        /// full. Any exception stops the remaining work, for example files are skipped if a folder
        /// job fails. It is logged, and its message is passed to Finish, which is raised whether or
        /// not an error occurred.
        /// </summary>
        public void Delete(bool oldVersionsOnly)
        {
            Exception excep = null;
            try
            {
                if (_folders.Length > 0)
                {
                    DeleteFolders();
                }
                if (_files.Length > 0)
                {
                    DeleteFiles(oldVersionsOnly);
                }
            }
            catch (Exception e)
            {
                excep = e;
                Log.Error(e, "Error deleting folders & files from server.");
            }
            finally
            {
                OnFinish(excep == null ? null : excep.Message);
            }
        }

        /// <summary>
        /// Standalone variant for a single folder path on a named system, using its own credentials
        /// and no instance state. It raises no events and updates no local stores. Failed items are
        /// only logged, and it returns when the server reports the job complete.
        /// </summary>
        public static void DeleteFolder(Account account, string systemName, string folderPath)
        {
            Guard.AgainstNull(account, "account");
            Guard.AgainstNullOrEmpty(systemName, "systemName");
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");

            CredentialsProvider credentialsProvider = new CredentialsProvider(account);
            using (var ws = WS.Init<Contracts.BackupServer.FMS.ClientBackupService.IClientBackupService>(10))
            {
                var request = new Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersRequest
                {
                    FolderPaths = new[] { folderPath },
                    SystemName = systemName
                };

                // ThrowIfInvalidToken raises inside the delegate given to CallWithTokenRenew along
                // with the credentials provider, so an invalid-token result surfaces from that
                // call rather than as a returned result.
                Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersResult result = AuthHelper
                    .CallWithTokenRenew<Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersResult>(
                        cp =>
                        {
                            request.UserName = account.Login;
                            request.Token = account.AuthToken;
                            Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersResult response = ws.Channel.BeginDeleteFolders(request);
                            Log.Debug("Server returned result {0}", response.MethodResult.ToString());
                            response.MethodResult.ThrowIfInvalidToken();
                            return response;
                        }, credentialsProvider, "DeleteFolder");

                // Any code other than NoError means the job was not started, so there is no
                // process GUID to poll.
                if (result.MethodResult.ResultCode != Contracts.Shared.ResultCode.NoError)
                {
                    Log.Error("Couldn't delete requested items. Server response = [{0}]",
                        result.MethodResult.Description());
                    throw new DeleteException(Resources.DeleteProcessor_DeleteFolders_Couldn_t_delete_requested_items__Please_try_again_later_);
                }

                var foldersRequest = new Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersRequest
                {
                    ProcessGuid = result.ProcessGuid
                };

                // Wait schedule: before each check, 2000 ms is added while the wait is under
                // 10000. The waits are therefore 3000, 5000, 7000, 9000 and then 11000 ms for
                // every later poll. The first check also waits.
                int fqNewTime = Sec;
                Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersResult checkResult;
                do
                {
                    if (fqNewTime < 2000 * 5)
                    {
                        fqNewTime += 2000;
                    }

                    Thread.Sleep(fqNewTime);

                    checkResult = AuthHelper
                        .CallWithTokenRenew<Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersResult>(
                            cp =>
                            {
                                foldersRequest.UserName = credentialsProvider.Login;
                                foldersRequest.Token = credentialsProvider.AuthToken;
                                Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersResult response =
                                    ws.Channel.CheckDeleteFolders(foldersRequest);
                                Log.Debug("Server returned result {0}", response.MethodResult.ToString());
                                response.MethodResult.ThrowIfInvalidToken();
                                return response;
                            }, credentialsProvider, "DeleteFolder");

                    if (checkResult.MethodResult.ResultCode != Contracts.Shared.ResultCode.NoError)
                    {
                        Log.Error(
                            "Couldn't delete requested items. Failed to check for deleted folders. Server response = [{0}]",
                            checkResult.MethodResult.Description());
                        throw new DeleteException(Resources.DeleteProcessor_DeleteFolders_Couldn_t_delete_requested_items__Please_try_again_later_);
                    }

                    // Only failed items are inspected here; successes are not collected because
                    // nothing local is cleaned up.
                    foreach (var checkFoldersResult in checkResult.CheckDeleteFoldersItemResults.Where(fi => fi.DeleteFolderResult == Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFolderResult.Error))
                    {
                        Log.Error("Failed to delete folder [{0}]. Server response : [{1}]. RemovedFilesCount: [{2}]",
                            checkFoldersResult.FolderPath, checkFoldersResult.DeleteFolderResult,
                            checkFoldersResult.RemovedFileCount);
                    }
                }
                while (!checkResult.ProcessIsCompleted);
            }
        }

        /// <summary>
        /// For each system root, the steps run in this order: local backup server, cloud job,
        /// recovery service, then repository and cache. A cloud failure throws before the recovery
        /// service and local stores are touched for that system, but systems handled earlier stay
        /// deleted.
        /// </summary>
        private void DeleteFolders()
        {
            using (this.Operation())
            {
                _deletedFoldersCount = 0;
                // The cleaner is null when no repository was given. It is only used below under
                // the same _protectRepository != null check.
                using (IProtectRepositoryCleaner cleaner = _protectRepository?.OpenCleaner())
                {
                    foreach (var folderBySystem in GetBySystems())
                    {
                        DataUnit system = folderBySystem.Key;
                        List<DataUnit> listToDelete = folderBySystem.Value;
                        bool currentSystem = IsCurrentSystem(system);

                        if (_localBackupManager != null
                            && currentSystem)
                        {
                            // Only the local machine's backup server holds copies of this system.
                            // The call runs before the cloud delete.
                            _localBackupManager.TryExecute(localBackupServer =>
                            {
                                localBackupServer.DeleteUnits(listToDelete);
                            });
                        }
                        var result = DeleteFoldersFromCloud(system, listToDelete);
                        // Counts only folders the server confirmed as Success, not the number
                        // requested.
                        _deletedFoldersCount += result.Count;

                        // The returned set holds IDs of folders the recovery service removed, and
                        // it drives FillDeletedEmptyDirectories below.
                        var deletedFolders = _recoveryService.DeleteFolders(listToDelete);
                        if (currentSystem
                            && _protectRepository != null)
                        {
                            // Uses the server-confirmed paths, mapped to UNC where a network
                            // mapping applies, so folders the server failed to delete keep their
                            // local records.
                            var paths = result.Select(GetPath).ToArray();
                            cleaner.DeleteFilesInsideFoldersRecursive(paths);
                            var account = Global.Account;
                            // A fresh cache is loaded and disposed for each system handled in this
                            // loop.
                            using (var cache = Cache.Load(DB.DB.Config(),
                                new CacheParams(account, new NetworkManager(null))))
                            {
                                cache.ForgetFolders(paths);
                            }
                        }

                        FillDeletedEmptyDirectories(listToDelete, deletedFolders);
                    }
                }
            }
        }

        /// <summary>
        /// Starts one server job for all folders of one system, sending paths relative to that
        /// system. It polls with the same growing wait as DeleteFolder and returns each path the
        /// server marked Success, de-duplicated across polls because the same item can appear in
        /// several check results.
        /// </summary>
        private IReadOnlyCollection<string> DeleteFoldersFromCloud(DataUnit system, List<DataUnit> listToDelete)
        {
            using (var op = this.Operation(0, nameof(DeleteFoldersFromCloud), args: new object[] { system.Path() }))
            using (var ws = WS.Init<Contracts.BackupServer.FMS.ClientBackupService.IClientBackupService>(10))
            {
                List<string> result = new List<string>();

                var request = new Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersRequest
                {
                    FolderPaths = listToDelete.ConvertAll(f => f.PathRelative(system)).ToArray(),
                    SystemName = system.Name
                };

                Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersResult result1 =
                    AuthHelper
                    .CallWithTokenRenew<Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersResult>(
                        _ =>
                        {
                            request.UserName = _credentialsProvider.Login;
                            request.Token = _credentialsProvider.AuthToken;
                            Contracts.BackupServer.FMS.ClientBackupService.BeginDeleteFoldersResult response = ws.Channel.BeginDeleteFolders(request);
                            op.Debug("Server returned result {0}", response.MethodResult.ToString());
                            response.MethodResult.ThrowIfInvalidToken();
                            return response;
                        }, _credentialsProvider, nameof(DeleteFoldersFromCloud));

                if (result1.MethodResult.ResultCode != Contracts.Shared.ResultCode.NoError)
                {
                    op.Error("Couldn't delete requested items. Server response = [{0}]",
                        result1.MethodResult.Description());
                    throw new DeleteException(Resources.DeleteProcessor_DeleteFolders_Couldn_t_delete_requested_items__Please_try_again_later_);
                }

                var foldersRequest = new Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersRequest
                {
                    ProcessGuid = result1.ProcessGuid
                };

                int fqNewTime = Sec;
                Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersResult checkResult;
                do
                {
                    if (fqNewTime < 2000 * 5)
                    {
                        fqNewTime += 2000;
                    }

                    Thread.Sleep(fqNewTime);

                    checkResult = AuthHelper
                        .CallWithTokenRenew<Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersResult>(
                            _ =>
                            {
                                foldersRequest.UserName = _credentialsProvider.Login;
                                foldersRequest.Token = _credentialsProvider.AuthToken;
                                Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFoldersResult response =
                                    ws.Channel.CheckDeleteFolders(foldersRequest);
                                op.Debug("Server returned result {0}", response.MethodResult.ToString());
                                response.MethodResult.ThrowIfInvalidToken();
                                return response;
                            }, _credentialsProvider, nameof(DeleteFoldersFromCloud));

                    if (checkResult.MethodResult.ResultCode != Contracts.Shared.ResultCode.NoError)
                    {
                        op.Error(
                            "Couldn't delete requested items. Failed to check for deleted folders. Server response = [{0}]",
                            checkResult.MethodResult.Description());
                        throw new DeleteException(Resources.DeleteProcessor_DeleteFolders_Couldn_t_delete_requested_items__Please_try_again_later_);
                    }

                    // Item results that are neither Success nor Error are ignored; they are picked
                    // up in a later poll.
                    foreach (var checkFoldersResult in checkResult.CheckDeleteFoldersItemResults)
                    {
                        switch (checkFoldersResult.DeleteFolderResult)
                        {
                            case Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFolderResult.Success:
                                if (!result.Contains(checkFoldersResult.FolderPath))
                                {
                                    result.Add(checkFoldersResult.FolderPath);
                                }
                                break;
                            case Contracts.BackupServer.FMS.ClientBackupService.CheckDeleteFolderResult.Error:
                                op.Error(
                                    "Failed to delete folder [{0}]. Server response : [{1}]. RemovedFilesCount: [{2}]",
                                    checkFoldersResult.FolderPath, checkFoldersResult.DeleteFolderResult,
                                    checkFoldersResult.RemovedFileCount);
                                // A per-folder failure does not stop the job. It is reported
                                // through Progress with a message, and the loop continues until
                                // the server says the process is complete.
                                OnProgress(string.Format(Resources.DeleteProcessor_DeleteFolders_Failed_to_delete_folder_FormatMsg, checkFoldersResult.FolderPath));
                                break;
                        }
                    }

                    // Raised after every poll. FoldersProcessed still shows the count from earlier
                    // systems because _deletedFoldersCount is only updated after this method
                    // returns.
                    OnProgress();
                }
                while (!checkResult.ProcessIsCompleted);

                return result;
            }
        }

        /// <summary>
        /// Groups the selected folders by their top-level system unit. Folders without one are
        /// dropped. Selecting a system root queues its children instead of the root: a root with 3
        /// children adds 3 to _foldersTotal, while a nested folder adds 1.
        /// </summary>
        private Dictionary<DataUnit, List<DataUnit>> GetBySystems()
        {
            var result = new Dictionary<DataUnit, List<DataUnit>>();
            _foldersTotal = 0;
            foreach (var folderToDelete in _folders)
            {
                DataUnit rootRoot = folderToDelete.RootRoot();
                if (rootRoot != null)
                {
                    List<DataUnit> list;
                    if (!result.TryGetValue(rootRoot, out list))
                    {
                        list = new List<DataUnit>();
                        result.Add(rootRoot, list);
                    }

                    if (rootRoot == folderToDelete)
                    {
                        var children = rootRoot.Children();
                        list.AddRange(children);
                        _foldersTotal += children.Length;
                    }
                    else
                    {
                        list.Add(folderToDelete);
                        _foldersTotal += 1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Records each deleted unit that is a container, plus every ancestor from Roots() whose ID
        /// is in deletedFolders. File units are never added themselves, only their ancestors.
        /// </summary>
        private void FillDeletedEmptyDirectories(IEnumerable<DataUnit> units, HashSet<long> deletedFolders)
        {
            // Every unit is examined; units that share a parent share the same ancestor chain
            // walked below, and IDs already recorded are skipped.
            foreach (DataUnit unit in units)
            {
                if (unit.IsContainer && deletedFolders.Contains(unit.ID) && !_deletedEmptyDirectories.ContainsKey(unit.ID))
                    _deletedEmptyDirectories.Add(unit.ID, unit);

                foreach (DataUnit item in unit.Roots())
                {
                    if (deletedFolders.Contains(item.ID) && !_deletedEmptyDirectories.ContainsKey(item.ID))
                        _deletedEmptyDirectories.Add(item.ID, item);
                }
            }
        }

        /// <summary>
        /// Null units, unnamed units and names differing from the local machine name return false;
        /// the comparison ignores case, so "PC1" matches "pc1".
        /// </summary>
        public bool IsCurrentSystem(DataUnit sys)
        {
            return sys != null
                   && !String.IsNullOrEmpty(sys.Name)
                   && sys.Name.Equals(_localMachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Version IDs are gathered file by file and sent once at least 100 have built up. Files
        /// with 40, 40 and 30 versions make one batch of 110 IDs, because one file's IDs are never
        /// split across batches. Distinct applies within a single file only.
        /// </summary>
        private void DeleteFiles(bool oldVersionsOnly = false)
        {
            Account account = Global.Account;
            // Old-version deletion uses the empty cache, because removing older versions leaves
            // the current file in place. A full delete loads the real cache so the file paths can
            // be dropped from it.
            using (ICache cache = oldVersionsOnly
                ? Cache.Empty
                : Cache.Load(DB.DB.Config(), new CacheParams(account, new NetworkManager(null))))
            using (IProtectRepositoryCleaner protectRepositoryCleaner = _protectRepository?.OpenCleaner())
            {
                _deletedFilesCount = 0;
                List<string> availableIds = new List<string>();
                List<DataUnit> listFiles = new List<DataUnit>();
                foreach (DataUnit unitFile in _files)
                {
                    listFiles.Add(unitFile);

                    IEnumerable<string> ids = oldVersionsOnly
                        ? unitFile.OldVersions().Select(v => v.FileID).Distinct()
                        : unitFile.Versions().Select(v => v.FileID).Distinct();

                    availableIds.AddRange(ids);
                    if (availableIds.Count >= 100)
                    {
                        DeleteFiles(listFiles, availableIds, protectRepositoryCleaner, cache, oldVersionsOnly);
                        availableIds = new List<string>();
                        listFiles = new List<DataUnit>();
                    }
                }
                // The trailing batch is sent only when it holds at least one ID.
                if (availableIds.Count > 0)
                {
                    DeleteFiles(listFiles, availableIds, protectRepositoryCleaner, cache, oldVersionsOnly);
                }
            }
        }

        /// <summary>
        /// Sends one batch to the server first. A false result throws before any local state
        /// changes, so earlier batches stay deleted and counted while this one and the rest are
        /// not. Every file in the batch is counted as deleted.
        /// </summary>
        private void DeleteFiles(List<DataUnit> listFiles, List<string> listIds,
            IProtectRepositoryCleaner protectRepositoryCleaner, ICache cache, bool oldVersionsOnly = false)
        {
            using (var ws = WS.Init<Contracts.BackupServer.RDSS.IUtilities>(3))
            {
                if (!AuthHelper
                    .CallWithTokenRenew(_ => ws.Channel.DeleteFilesInBulk(listIds.ToArray(), _credentialsProvider.Login,
                            null, _credentialsProvider.AuthToken, null), _credentialsProvider, "DeleteFiles"))
                {
                    throw new DeleteException(Resources.DeleteProcessor_DeleteFiles_Couldn_t_delete_files_from_the_server__Unexpected_error_occured__Please_contact_support__or_try_again_later_);
                }
            }

            // For old versions the recovery service only removes those versions. A full delete
            // goes through DeletedFolders, which also updates the local stores.
            var deletedFolders = oldVersionsOnly
                ? _recoveryService.DeleteOldVersions(listFiles)
                : DeletedFolders(listFiles, protectRepositoryCleaner, cache);

            _deletedFilesCount += listFiles.Count;
            FillDeletedEmptyDirectories(listFiles, deletedFolders);

            OnProgress();
        }

        /// <summary>
        /// The system root is taken from the first file and applied to the whole batch. An empty
        /// list gives a null system, so only the recovery-service step runs. It returns the folder
        /// IDs reported by the recovery service.
        /// </summary>
        private HashSet<long> DeletedFolders(List<DataUnit> listFiles, IProtectRepositoryCleaner protectRepositoryCleaner, ICache cache)
        {
            DataUnit sys = listFiles.Any() ? listFiles[0].RootRoot() : null;
            bool currentSystem = IsCurrentSystem(sys);
            if (_localBackupManager != null && currentSystem && !this._isLocalBackupServerBroken)
            {
                try
                {
                    // An exception here does not stop the delete. It only disables local-backup
                    // deletion for later batches through _isLocalBackupServerBroken.
                    _localBackupManager.TryExecute(localBackupServer => localBackupServer.DeleteUnits(listFiles), true, false);
                }
                catch
                {
                    this._isLocalBackupServerBroken = true;
                }
            }

            var deletedFolders = _recoveryService.DeleteFiles(listFiles);

            if (sys != null
                && currentSystem
                && _protectRepository != null)
            {
                // The protect repository receives paths built by GetPath, which may be UNC paths.
                protectRepositoryCleaner.DeleteFiles(
                    listFiles.ConvertAll(f => GetPath(f, sys)).ToArray(), false);
            }
            if (sys != null
                && currentSystem
                && cache != null)
            {
                // The cache receives plain system-relative paths, unlike the repository call
                // above.
                cache.ForgetFiles(listFiles.Select(item => item.PathRelative(sys)).ToArray());
            }
            return deletedFolders;
        }

        /// <summary>
        /// Defaults to the path relative to the system root. With a connection set, the full path
        /// without its system name is passed to the mapping, and the UNC form is used only when the
        /// mapping changed the string; otherwise the relative path is kept.
        /// </summary>
        private string GetPath(DataUnit unit, DataUnit root)
        {
            var relativePath = unit.PathRelative(root);

            if (_networkConnectionSet != null)
            {
                var path = DataUnitHelper.TrimStartSystemName(unit.Path());
                var uncPath = _networkConnectionSet.GetUncFromMappedPath(path);
                if (uncPath != path)
                {
                    return uncPath;
                }
            }

            return relativePath;
        }

        /// <summary>
        /// For server-returned folder paths. Without a connection set, or when nothing matches, the
        /// path is returned unchanged.
        /// </summary>
        private string GetPath(string path)
        {
            if (_networkConnectionSet != null)
            {
                path = _networkConnectionSet.GetUncFromMappedPath(path);
            }
            return path;
        }

        #region Events

        /// <summary>
        /// Copies the delegate first so an unsubscribe between the null check and the call cannot
        /// cause a null invocation. FoldersTotal here is the number of selected folders, not the
        /// expanded _foldersTotal used by progress reports.
        /// </summary>
        private void OnFinish(string errorMessage = null)
        {
            FinishDeleteHandler handler = Finish;
            if (handler != null)
            {
                handler(this, new FinishDeleteEventArgs
                {
                    FilesProcessed = _deletedFilesCount,
                    FilesTotal = _files.Length,
                    FoldersProcessed = _deletedFoldersCount,
                    FoldersTotal = _folders.Length,
                    ErrorMessage = errorMessage
                });
            }
        }

        /// <summary>
        /// Raised synchronously on the deleting thread, after each folder poll, after each file
        /// batch and on each per-folder failure. A non-null errorMessage marks a reported failure,
        /// not the end of the operation.
        /// </summary>
        private void OnProgress(string errorMessage = null)
        {
            DeleteProgressHandler handler = Progress;
            if (handler != null)
            {
                handler(this, new DeleteProgressEventArgs
                {
                    FilesProcessed = _deletedFilesCount,
                    FilesTotal = _files.Length,
                    FoldersProcessed = _deletedFoldersCount,
                    FoldersTotal = _foldersTotal,
                    ErrorMessage = errorMessage
                });
            }
        }

        #endregion
    }
}
