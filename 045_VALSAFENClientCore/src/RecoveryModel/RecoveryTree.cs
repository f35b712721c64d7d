/*
 * Keeps a tree of backed-up systems, folders and files in step with the recovery server, and
 * builds restore operations from chosen nodes. Each server call runs on a scheduler capped at four
 * concurrent tasks. Its result is posted back to the synchronization context before the tree, the
 * root list or the bookkeeping sets are touched. Each request adds a token source to cancelSources
 * and a path or flag to the busy state. Its finally block removes both, and that busy state drives
 * IsRefreshing and RefreshingStateChanged.
 */
namespace VALSAFEN.Client.Core.RecoveryModel {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using VALSAFEN.Client.Core.Domain.FileTree;
    using VALSAFEN.Client.Core.Helpers;
    using VALSAFEN.Client.Core.Recovery.Queue;
    using VALSAFEN.Client.Core.Recovery.Tree;
    using VALSAFEN.Client.Core.Recovery.RecoveryTree;
    using VALSAFEN.Client.Core.Threading;
    using VALSAFEN.Client.Core.Web;
    using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
    using Operations.Logger;
    using VALSAFEN.SharedContext.Logging;

    public class RecoveryTree : Tree {

        #region Private Properties

        private static readonly ILog log = Context.I.LogManager.GetLog<RecoveryTree>();
        /// <summary>
        /// Set while a system-list request is in flight, so a second RefreshSystems does nothing
        /// until the first one finishes.
        /// </summary>
        private bool refreshingSystems;
        /// <summary>
        /// Holds the Path of each folder or file whose children or versions are loading; a request
        /// for a path already in the set is dropped.
        /// </summary>
        private HashSet<string> loadingPaths = new HashSet<string>();
        /// <summary>
        /// Holds the FullPath of each node with a cloud delete in flight; a repeat delete of the
        /// same path is ignored.
        /// </summary>
        private HashSet<string> deletingPaths = new HashSet<string>();
        private bool searching;
        /// <summary>
        /// Empty means the root list shows systems; otherwise it holds the search text whose hits
        /// are shown.
        /// </summary>
        private string searchString = "";
        /// <summary>
        /// The nodes shown at the top level, either system nodes or search hits, ordered by
        /// MacFinderNameIsFolderTupleComparer. Null until the first refresh or search completes.
        /// </summary>
        private SortedList<Tuple<bool, string>, IRecoveryNode> rootNodes;
        /// <summary>
        /// Maps a file ID to the version ID chosen for restore. Restore operations get a copy,
        /// taken when they are created.
        /// </summary>
        private Dictionary<long, long> fileIDFileVersionID = new Dictionary<long, long>();
        private readonly IInfiniscaleServer infiniscale;
        private readonly IRecoverServer recoveryServer;
        private readonly IInfiniscaleAccount account;
        private bool isMakingRefresh;
        private readonly SynchronizationContext syncContext;
        private readonly LimitedConcurrencyLevelTaskScheduler taskScheduler = new LimitedConcurrencyLevelTaskScheduler(4, true);
        /// <summary>
        /// One source per in-flight request, added before the request starts and removed and
        /// disposed in its continuation's finally block.
        /// </summary>
        private HashSet<CancellationTokenSource> cancelSources = new HashSet<CancellationTokenSource>(); 

        #endregion

        #region Initialization

        /// <summary>
        /// The base Tree builds nodes through NodeFactoryInternal, so every node made by AddFolder
        /// or AddFile comes from the supplied factory. The casts to RecoveryFolderNode and
        /// RecoveryFileNode below depend on that factory returning those types.
        /// </summary>
        public RecoveryTree(
                IRecoverServer rec,
                IInfiniscaleServer inf,
                IInfiniscaleAccount acc,
                SynchronizationContext sContext,
                IRecoveryNodeFactory nodeFactory) :
                base(new NodeFactoryInternal(nodeFactory)) {
            if (rec == null) {
                throw new ArgumentNullException("recovery");
            }
            if (inf == null) {
                throw new ArgumentNullException("infiniscale");
            }
            if (acc == null) {
                throw new ArgumentNullException("account");
            }
            if (sContext == null) {
                throw new ArgumentNullException("syncContext");
            }

            this.infiniscale = inf;
            this.recoveryServer = rec;
            this.account = acc;
            this.syncContext = sContext;
        }

        #endregion
        #region Delegates

        public IProtectHistoryItemDeleter ProtectHistoryItemDeleter { get; set; }

        public event Action<IRecoveryNode> NodeDidRefresh;
        public event Action<bool> RefreshingStateChanged;

        #endregion

        #region Public Properties

        public bool IsRefreshing {get { return this.isMakingRefresh; } }
        public Dictionary<long, long> FileIDFileVersionID { get { return this.fileIDFileVersionID; } }
        #endregion

        #region Private Methods

        /// <summary>
        /// Called after every change to the four busy sources, so IsRefreshing is true while any
        /// request of any kind is pending. It raises the event only when the combined value
        /// actually flips.
        /// </summary>
        private void UpdateIsMakingRefreshFlag() {
            bool newIsMakingRefresh =
                this.searching ||
                this.refreshingSystems ||
                this.loadingPaths.Count != 0 || 
                this.deletingPaths.Count != 0;
            if (!newIsMakingRefresh == !this.isMakingRefresh) {
                return;
            }

            this.isMakingRefresh = newIsMakingRefresh;
            OnRefreshingStateChanged();
        }

        /// <summary>
        /// Post is asynchronous and the handler reads isMakingRefresh when it runs, not when it was
        /// posted. After two quick flips, both calls may therefore see the latest value.
        /// </summary>
        private void OnRefreshingStateChanged() {
            Action<bool> handler = this.RefreshingStateChanged;
            if (handler != null) {
                this.syncContext.Post(delegate(object o) { handler(this.isMakingRefresh); }, null);
            }
        }

        /// <summary>
        /// Send is synchronous, so listeners update before the caller goes on. A null node means
        /// the root list changed; any other node means only that node's children or versions
        /// changed.
        /// </summary>
        private void OnDidRefreshNode(IRecoveryNode node) {
            Action<IRecoveryNode> handler = this.NodeDidRefresh;
            if (handler != null) {
                this.syncContext.Send(delegate(object o) { handler(node); }, null);
            }
        }

        #endregion

        #region Public Methods

        public int NumberOfRootNodes {
            get {
                if (this.rootNodes == null) {
                    return 0;
                }
                return this.rootNodes.Count;
            }
        }
        /// <summary>
        /// Indexes in sorted order; this assumes rootNodes was already built, since
        /// NumberOfRootNodes reports 0 while it is null.
        /// </summary>
        public IRecoveryNode RootNodeAtIndex(int idx) {
            return this.rootNodes.Values[idx];
        }

        /// <summary>
        /// Runs on the sync context with the other users of cancelSources. It only signals the
        /// sources; each request's own finally block removes and disposes them. Restore operations
        /// hold their own sources and are not affected.
        /// </summary>
        public void CancelAllNetworkRequests() {
            syncContext.Post(
                delegate(object o) {
                    foreach(var cSrc in cancelSources) {
                        cSrc.Cancel();
                    }
                },
                null);
        }
        public bool SystemsRefreshed {get; set; }
        /// <summary>
        /// With an active search the search is re-run instead, so refreshing never swaps search
        /// hits for the system list.
        /// </summary>
        public void RefreshRootNodes() {
            if (this.searchString.Length == 0) {
                RefreshSystems();
            } else {
                this.Search(this.searchString, null);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Everything, including the refreshingSystems check, runs inside a post to the sync
        /// context, so the busy flag and cancelSources change on that context only.
        /// </summary>
        private void RefreshSystems() {
            this.syncContext.Post(
                delegate(object o1) {
                    if (this.refreshingSystems) {
                        return;
                    }
                    CancellationTokenSource cSrc = new CancellationTokenSource();
                    this.cancelSources.Add(cSrc);

                    this.refreshingSystems = true;
                    this.UpdateIsMakingRefreshFlag();

                    Task<string[]> systemTask = Task.Factory.StartNew(
                        () => this.recoveryServer.GetAccountSystems(this.account.BackupServerName, cSrc.Token),
                        cSrc.Token, TaskCreationOptions.None, this.taskScheduler);
                    // Reading t.Result on a faulted or cancelled task throws, which lands in the
                    // catch below. Errors are logged only if the request was not cancelled.
                    systemTask.ContinueWith(
                        t => this.syncContext.Post(delegate(object o2) {
                            try {
                                string[] systems = t.Result;
                                if (systems != null) {
                                    this.AddRemoveSystems(systems);
                                    SystemsRefreshed = true;

                                    // The system nodes are refreshed either way, but the root list
                                    // is swapped only when no search is showing.
                                    if (this.searchString.Length == 0) {
                                        this.rootNodes = GetSystemNodes();
                                        OnDidRefreshNode(null);
                                    }
                                }
                            } catch (Exception ex) {
                                if (!cSrc.IsCancellationRequested) {
                                    log.Error(ex);
                                }
                            } finally {
                                this.cancelSources.Remove(cSrc);
                                cSrc.Dispose();
                                this.refreshingSystems = false;
                                this.UpdateIsMakingRefreshFlag();
                            }
                        }, null));
                }, 
                null);
        }
        /// <summary>
        /// The key is the node's name followed by the separator and the parent's full path. A node
        /// b under parent path S/a therefore keys as (IsContainer, "b" + separator + "S/a").
        /// </summary>
        private Tuple<bool, string> KeyForNode(IRecoveryNode n) {
            string path = n.Name;
            if (n.RecoveryNodeParent != null) {
                path += Tree.PathSeparator + n.RecoveryNodeParent.FullPath;
            }

            return Tuple.Create(n.IsContainer, path);
        }
        /// <summary>
        /// Assigning by key means a second node with an equal key replaces the first.
        /// </summary>
        private SortedList<Tuple<bool, string>, IRecoveryNode> CreateNewNodesSortedList(IEnumerable<IRecoveryNode> nodes) {
            SortedList<Tuple<bool, string>, IRecoveryNode> newList =
                new SortedList<Tuple<bool, string>, IRecoveryNode>(VALSAFEN.Client.Core.Domain.FileTree.MacFinderNameIsFolderTupleComparer.Comparer);

            foreach (IRecoveryNode n in nodes) {
                newList[this.KeyForNode(n)] = n;
            }
            return newList;
        }

        private SortedList<Tuple<bool, string>, IRecoveryNode> GetSystemNodes() {
            return this.CreateNewNodesSortedList(
                Array.ConvertAll<Node, IRecoveryNode>(
                    this.Root.Nodes,
                    n => (IRecoveryNode)n
                ));
        }
        /// <summary>
        /// Each system name is treated as a folder, so systems are containers. Every remaining root
        /// child is then marked IsSystem, which GetSystemNameAndPath uses to stop its walk up the
        /// tree.
        /// </summary>
        private void AddRemoveSystems(string[] systems) {
            if (systems == null) {
                return;
            }
            FileInfo[] systemFileInfos =
                Array.ConvertAll<string, FileInfo>(
                    systems,
                    s => new FileInfo() { Name = s, Type = FileItemType.Folder });

            this.AddRemoveItems(systemFileInfos, this.Root);
            foreach (Node n in this.Root.Nodes) {
                RecoveryFolderNode fNode = (RecoveryFolderNode)n;
                fNode.IsSystem = true;
            }
        }

        /// <summary>
        /// Makes folderNode's children match the server list by merging the two lists, both sorted
        /// with the same comparer. Items is sorted in place, so the caller's array is reordered.
        /// </summary>
        private void AddRemoveItems(FileInfo[] items, Node folderNode) {
            if (items == null) {
                return;
            }
            Node[] nodes = folderNode.Nodes;
            Array.Sort(nodes, (n1, n2) => MacFinderNameIsFolderTupleComparer.Comparer.Compare(n1.IsContainer, n1.Name, n2.IsContainer, n2.Name));
            Array.Sort(items, (fi1, fi2) => MacFinderNameIsFolderTupleComparer.Comparer.Compare(fi1.Type == FileItemType.Folder, fi1.Name, fi2.Type == FileItemType.Folder, fi2.Name));

            int nodesIndex = 0;
            int itemsIndex = 0;
            // The merge works like this. A node that sorts before the current item is missing on
            // the server and is deleted; an item that sorts before the current node is new and is
            // added; equal pairs are kept. For example, nodes [A, C] and items [A, B] keep A, add
            // B, then delete C. A kept node keeps its old FileID, date and size.
            while (nodesIndex < nodes.Length || itemsIndex < items.Length) {
                int moveNodes = 0;
                // Once either list is used up, the rest of the other list is all adds or all
                // deletes.
                if (nodesIndex >= nodes.Length) {
                    moveNodes = 1;
                } else if (itemsIndex >= items.Length) {
                    moveNodes = -1;
                } else {
                    moveNodes = MacFinderNameIsFolderTupleComparer.Comparer.Compare(nodes[nodesIndex].IsContainer, nodes[nodesIndex].Name, items[itemsIndex].Type == FileItemType.Folder, items[itemsIndex].Name);
                }

                if (moveNodes < 0) { // delete node
                    nodes[nodesIndex].Delete();
                    nodesIndex++;
                } else if (moveNodes > 0) { // add node
                    string path = System.IO.Path.Combine(folderNode.Path, items[itemsIndex].Name);
                    if (items[itemsIndex].Type == FileItemType.Folder) {
                        this.AddFolder(path);

                    } else {
                        this.AddNewRecoveryFileNode(path, items[itemsIndex].FileID, items[itemsIndex].BackupDate, items[itemsIndex].FileSize);
                    }
                    itemsIndex++;
                } else { // equal
                    nodesIndex++;
                    itemsIndex++;
                }
            }
        }

        /// <summary>
        /// The system name and backslash path are worked out before the request, and the node's
        /// Path is saved, so the reply can still be placed if the node is detached in the meantime.
        /// </summary>
        public void RefreshChildrenForRecoveryFolderNode(RecoveryFolderNode folderNode) {
            bool folderIsSystem = folderNode.IsSystem;
            String folderNodePath = folderNode.Path;
            string systemName = null;
            string reqPath = null;
            this.GetSystemNameAndPath(folderNode, "\\", out systemName, out reqPath);
            
            if (this.loadingPaths.Contains(folderNodePath)) {
                return;
            }
            
            CancellationTokenSource cSrc = new CancellationTokenSource();
            this.cancelSources.Add(cSrc);
            
            this.loadingPaths.Add(folderNodePath);
            this.UpdateIsMakingRefreshFlag();

            Task<FileInfo[]> infoTask = Task.Factory.StartNew(
                () => this.recoveryServer.GetAccountFilesAndFolders(this.account.BackupServerName, systemName, reqPath, SortField.Name, SortDirection.Ascending, cSrc.Token),
                cSrc.Token, TaskCreationOptions.None, this.taskScheduler);

            infoTask.ContinueWith(t => this.syncContext.Post(delegate(object o2) {
                try {
                    FileInfo[] items = t.Result;
                    // A null Parent means the node left the tree during the request, for example
                    // through a merge or a delete. It is re-created at the saved path with its
                    // IsSystem flag restored, and the view is told about the new root list or the
                    // new parent.
                    if (folderNode.Parent == null) {
                        folderNode = (RecoveryFolderNode)this.AddFolder(folderNodePath);
                        folderNode.IsSystem = folderIsSystem;
                        if (folderNode.IsSystem) {
                            OnDidRefreshNode(null);
                        } else {
                            OnDidRefreshNode(folderNode.RecoveryNodeParent);
                        }
                    }
                    this.AddRemoveItems(items, folderNode);
                    // InfoLoaded is set only after a successful merge. A failed or cancelled load
                    // leaves it false, so a later call retries.
                    folderNode.InfoLoaded = true;

                    OnDidRefreshNode(folderNode);
                } catch (Exception ex) {
                    if (!cSrc.IsCancellationRequested) {
                        log.Error(ex);
                    }
                } finally {
                    this.cancelSources.Remove(cSrc);
                    cSrc.Dispose();
                    this.loadingPaths.Remove(folderNodePath);
                    this.UpdateIsMakingRefreshFlag();
                }
            }, null));
        }

        /// <summary>
        /// File ID, date and size are copied before the request, so a detached node can be
        /// re-created from them when the reply arrives.
        /// </summary>
        public void RefreshVersionsForFileNode(RecoveryFileNode fileNode) {
            string fileNodePath = fileNode.Path;

            if (this.loadingPaths.Contains(fileNodePath)) {
                return;
            }

            CancellationTokenSource cSrc = new CancellationTokenSource();
            this.cancelSources.Add(cSrc);

            this.loadingPaths.Add(fileNodePath);
            this.UpdateIsMakingRefreshFlag();

            long fileID = fileNode.FileID;
            DateTime backupDate = fileNode.BackupDate;
            long fileSize = fileNode.FileSize;
            Task<FileVersion[]> infoTask = Task.Factory.StartNew(
                () => this.recoveryServer.GetFileVersions(this.account.BackupServerName, fileID, cSrc.Token),
                cSrc.Token, TaskCreationOptions.None, this.taskScheduler);

            infoTask.ContinueWith(t => this.syncContext.Post(delegate(object o2) {
                try {
                    FileVersion[] versions = t.Result;
                    // A null or empty version list changes nothing and leaves InfoLoaded false.
                    if (versions != null && versions.Length > 0) {
                        if (fileNode.Parent == null) {
                            fileNode = this.AddNewRecoveryFileNode(fileNodePath, fileID, backupDate, fileSize);
                            OnDidRefreshNode(fileNode.RecoveryNodeParent);
                        }

                        // Keeps an earlier version choice if the server still lists it, and
                        // otherwise picks the first version. With 7 stored, versions [9, 7, 5]
                        // keep 7, while [9, 5] switch to 9. With nothing stored, prevFileID
                        // becomes the first ID, so the first version is kept.
                        long prevFileID = 0;
                        if (false == this.fileIDFileVersionID.TryGetValue(fileID, out prevFileID)) {
                            prevFileID = versions[0].FileVersionID;
                        }

                        this.fileIDFileVersionID[fileID] = versions[0].FileVersionID;
                        for (int i = 0; i < versions.Length; i++) {
                            if (versions[i].FileVersionID == prevFileID) {
                                this.fileIDFileVersionID[fileID] = prevFileID;
                                break;
                            }
                        }

                        fileNode.FileVersions = versions;
                        fileNode.InfoLoaded = true;
                        OnDidRefreshNode(fileNode);
                    }
                } catch (Exception ex) {
                    if (!cSrc.IsCancellationRequested) {
                        log.Error(ex);
                    }
                } finally {
                    this.cancelSources.Remove(cSrc);
                    cSrc.Dispose();
                    this.loadingPaths.Remove(fileNodePath);
                    this.UpdateIsMakingRefreshFlag();
                }
            }, null));
        }

        /// <summary>
        /// Whitespace-only text counts as empty. Repeating the search already running does nothing.
        /// </summary>
        public void Search(string search, Action<Exception> errorCallback) {
            if (string.IsNullOrWhiteSpace(search)) {
                search = "";
            }
            if (this.searching && string.Equals(search, this.searchString)) {
                return;
            }
            this.searchString = search;

            // Clearing the search restores the system list at once, with no server call. A reply
            // from an earlier search still on its way will not replace that list, because it no
            // longer matches searchString.
            if (this.searchString.Length == 0) {
                this.searching = false;
                this.UpdateIsMakingRefreshFlag();
                this.rootNodes = GetSystemNodes();
                OnDidRefreshNode(null);
                return;
            }


            CancellationTokenSource cSrc = new CancellationTokenSource();
            this.cancelSources.Add(cSrc);

            this.searching = true;
            this.UpdateIsMakingRefreshFlag();

            // Errors are reported through the log and errorCallback on the sync context, unless
            // the request was cancelled.
            Action<Exception> failedAction = ex => syncContext.Post(delegate(object o2) {
                    if (!cSrc.IsCancellationRequested) {
                        log.Error(ex);
                        if (errorCallback != null) {
                            errorCallback(ex);
                        }
                    }
                }, null);
            // Clears the searching flag only if this search is still the current one, so a newer
            // search keeps IsRefreshing true.
            Action completedAction = delegate() {
                syncContext.Post(delegate(object o2) {
                    this.cancelSources.Remove(cSrc);
                    cSrc.Dispose();
                    if (string.Equals(search, this.searchString)) {
                        this.searching = false;
                        this.UpdateIsMakingRefreshFlag();
                    }
                }, null);
            };
            // The task itself is started with CancellationToken.None, so it always runs. Only the
            // SearchFiles call sees cSrc.Token.
            Task.Factory.StartNew(
                delegate() {
                    FileInfo[] infos;
                    try {
                        infos = this.recoveryServer.SearchFiles(this.account.BackupServerName, "*{0}*".F(search), cSrc.Token);
                    } catch (Exception ex) {
                        failedAction(ex);
                        completedAction();
                        return;
                    }

                    syncContext.Post(delegate(object o2) {
                        try {
                            List<IRecoveryNode> newNodes = new List<IRecoveryNode>(infos.Length);
                            foreach (FileInfo fi in infos) {
                                // Splitting on backslashes drops empty segments, so the two
                                // leading backslashes of a server path do not produce empty
                                // entries.
                                string[] path = fi.Path.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                                path[0] = @"\\{0}".F(path[0]);
                                string fullPath = String.Join(Tree.PathSeparator, path);
                                fullPath = "{1}{0}{2}{0}{3}".F(Tree.PathSeparator, fi.SystemName, fullPath, fi.Name);
                                if (fi.Type == FileItemType.Folder) {
                                    // Hits are added to the tree itself, so they stay there after
                                    // the search ends.
                                    IRecoveryNode f = (IRecoveryNode)this.AddFolder(fullPath); // caller add node to a tree
                                    newNodes.Add(f);
                                } else {
                                    RecoveryFileNode f = this.AddNewRecoveryFileNode(fullPath, fi.FileID, fi.BackupDate, fi.FileSize);
                                    newNodes.Add(f);
                                }
                            }
                            // Root folders created above for systems not yet in the tree are
                            // marked IsSystem too, so later path lookups stop at them.
                            foreach (var kv in this.GetSystemNodes()) {
                                kv.Value.IsSystem = true;
                            }
                            // A stale reply still adds its nodes to the tree, but only the current
                            // search may replace the root list.
                            if (false == string.Equals(search, this.searchString)) {
                                return;
                            }
                            this.rootNodes = this.CreateNewNodesSortedList(newNodes);
                            OnDidRefreshNode(null);
                        } catch (Exception ex) {
                            failedAction(ex);
                        } finally {
                            completedAction();
                        }
                    }, null);
                },
                CancellationToken.None, TaskCreationOptions.None, this.taskScheduler);
        }
        /// <summary>
        /// Folders are deleted by system name and backslash path, and files by FileID alone. Each
        /// node gets its own request.
        /// </summary>
        public void DeleteFromCloud(IRecoveryNode[] nodes) {
            if (nodes == null || nodes.Length == 0) {
                return;
            }

            foreach (IRecoveryNode node in nodes) {
                if (node.IsContainer) {
                    string system = null;
                    string path = null;
                    GetSystemNameAndPath(node, "\\", out system, out path);
                    DeleteItemFromCloud(node, token => recoveryServer.DeleteFolders(system, new string[] {path}, token));
                } else {
                    RecoveryFileNode fNode = (RecoveryFileNode)node;
                    long fileID = fNode.FileID;
                    DeleteItemFromCloud(node, token => recoveryServer.DeleteFile(fileID, token));
                }
            }
        }

        /// <summary>
        /// FullPath keys the duplicate check. The protect-history path is built with the tree's own
        /// separator, while the server path for folders uses backslashes.
        /// </summary>
        private void DeleteItemFromCloud(IRecoveryNode node, Action<CancellationToken> deleter) {
            string path = node.FullPath;
            IRecoveryNode parent = node.RecoveryNodeParent;
            string protectSysName = null;
            string protectPath = null;
            GetSystemNameAndPath(node, PathSeparator, out protectSysName, out protectPath);

            if (this.deletingPaths.Contains(path)) {
                return;
            }

            var cSrc = new CancellationTokenSource();
            this.cancelSources.Add(cSrc);
            this.deletingPaths.Add(path);
            this.UpdateIsMakingRefreshFlag();

            // The protect-history entry is removed first. DeleteFromProtectHistory logs and
            // swallows its own errors, so the server delete still runs.
            var task = Task.Factory.StartNew(delegate() {
                DeleteFromProtectHistory(protectSysName, protectPath);
                deleter(cSrc.Token);
            },
            cSrc.Token, TaskCreationOptions.None, this.taskScheduler);

            task.ContinueWith(t => this.syncContext.Post(delegate(object o2) {
                try {
                    // Wait rethrows a failed or cancelled delete, so the catch skips the tree
                    // changes and the node stays.
                    task.Wait();
                    IRecoveryNode currentNode = node;
                    IRecoveryNode refreshedNode = null;
                    bool refreshTree = false;
                    // Removes the node, then goes up and removes each parent that is left with no
                    // children, taking any of them out of rootNodes as well. For S > a > f.txt,
                    // where a holds only f.txt and S has other children, f.txt and a are deleted
                    // and S is the node to refresh.
                    while (null != currentNode) {
                        IRecoveryNode parentNode = currentNode.RecoveryNodeParent;
                        if (null != rootNodes && rootNodes.Remove(this.KeyForNode(currentNode))) {
                            refreshTree = true;
                        }

                        currentNode.Delete();
                        currentNode = null;
                        if (null != parentNode) {
                            if (parentNode.NodesCount == 0) {
                                currentNode = parentNode;
                            } else {
                                refreshedNode = parentNode;
                            }
                        }
                    }
                    // A change to the root list triggers a full refresh, which covers the deepest
                    // surviving parent as well, so only one notification is sent.
                    if (refreshTree) {
                        OnDidRefreshNode(null);
                    }
                    if (!refreshTree && null != refreshedNode) {
                        OnDidRefreshNode(refreshedNode);
                    }
                } catch (Exception ex) {
                    if (!cSrc.IsCancellationRequested) {
                        log.Error(ex);
                    }
                } finally {
                    this.cancelSources.Remove(cSrc);
                    cSrc.Dispose();
                    this.deletingPaths.Remove(path);
                    this.UpdateIsMakingRefreshFlag();
                }
            }, null));
        }

        void DeleteFromProtectHistory(string sysname, string path) {
            try {
                IProtectHistoryItemDeleter deleter = ProtectHistoryItemDeleter;
                if (null != deleter) {
                    deleter.DeleteProtectedHistoryItem(sysname, path);
                }
            } catch (Exception ex) {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Seeds a single version with ID 0, built from the listing's backup date and size.
        /// RefreshVersionsForFileNode later replaces it with the server's versions.
        /// </summary>
        private RecoveryFileNode AddNewRecoveryFileNode(string path, long fileID, DateTime backupDate, long fileSize) {
            RecoveryFileNode f = (RecoveryFileNode)this.AddFile(path); // caller add node to a tree
            f.FileID = fileID;
            f.BackupDate = backupDate;
            f.FileSize = fileSize;
            FileVersion ver = new FileVersion();
            ver.BackupDate = backupDate;
            ver.VersionDate = backupDate;
            ver.Size = fileSize;
            ver.FileVersionID = 0;
            f.FileVersions = new FileVersion[] { ver };
            return f;
        }
        /// <summary>
        /// Each operation gets its own CancellationTokenSource, returned to the caller and not
        /// added to cancelSources.
        /// </summary>
        public Tuple<BaseRecoverOperation, CancellationTokenSource>[] CreateRecoverOperationsForNodes(IRecoveryNode[] nodes, string savePath, DateTime? maxFileDateTimeVersion) {
            // All operations in this call share one copy of the version choices, taken now, so
            // later version loads do not change them.
            Dictionary<long, long> selDic = new Dictionary<long, long>(this.fileIDFileVersionID);
            string separator = System.IO.Path.DirectorySeparatorChar.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return Array.ConvertAll<IRecoveryNode, Tuple<BaseRecoverOperation, CancellationTokenSource>>(
                nodes,
                delegate(IRecoveryNode node) {
                    var path = savePath;
                    // An empty savePath gets no separator, so the target is just the node name.
                    if (path.Length != 0 && false == path.EndsWith(separator)) {
                        path += separator;
                    }
                    // Backslashes are removed from the node name. With savePath Restore and name
                    // a\b, the target is Restore followed by the platform separator and ab.
                    path += node.Name.Replace("\\", "");
                    string systemName = null;
                    string reqPath = null;
                    GetSystemNameAndPath(node, "\\", out systemName, out reqPath);
                    var cSrc = new CancellationTokenSource();
                    BaseRecoverOperation recOp = null;
                    if (node.IsContainer) {
                        recOp = new RecoverFolderOperation(cSrc.Token, systemName, reqPath, path, this.infiniscale, this.recoveryServer, this.account, selDic, maxFileDateTimeVersion);
                    } else {
                        recOp = new RecoverFileOperation(cSrc.Token, ((RecoveryFileNode)node).FileID, systemName, reqPath, path, this.infiniscale, this.recoveryServer, this.account, selDic, maxFileDateTimeVersion);
                    }
                    return Tuple.Create(recOp, cSrc);
                });
        }

        /// <summary>
        /// Walks up to the nearest IsSystem node, or to a node with no parent, and joins the names
        /// passed on the way. For S &gt; a &gt; b.txt with a backslash, this gives system S and
        /// path a\b.txt. For a system node itself, the path is empty.
        /// </summary>
        private void GetSystemNameAndPath(IRecoveryNode node, String pathSeparator, out string systemName, out string reqPath) {
            StringBuilder sBuilder = new StringBuilder();
            IRecoveryNode parentNode = node;
            while (!parentNode.IsSystem && null != parentNode.RecoveryNodeParent) {
                if (sBuilder.Length != 0) {
                    sBuilder.Insert(0, pathSeparator);
                }
                sBuilder.Insert(0, parentNode.Name);
                parentNode = parentNode.RecoveryNodeParent;
            }
            systemName = parentNode.Name;
            reqPath = sBuilder.ToString();
        }
        #endregion

        #region Private Classes

        /// <summary>
        /// Adapts the recovery node factory to the INodeFactory the base Tree uses, so the tree's
        /// own node creation yields recovery node types.
        /// </summary>
        private class NodeFactoryInternal : INodeFactory {
            private IRecoveryNodeFactory factoryImpl;
            public NodeFactoryInternal(IRecoveryNodeFactory factory) {
                this.factoryImpl = factory;
            }
            public Node NewFileNode(string name, Node parent) {
                return this.factoryImpl.NewFileNode(name, parent);
            }

            public Node NewFolderNode(string name, Node parent) {
                return this.factoryImpl.NewFolderNode(name, parent);
            }
        } 

        #endregion
    }
}
