/*
 * Presents an account's backup records in tbl_Recover as a tree of systems, volumes, directories
 * and files, and loads each level only when it is asked for. Get, GetFiles and GetDirectories
 * store the requested node in loadingNode and then enumerate it with this object. The OnStorage,
 * OnSystem, OnVolume and OnDirectory callbacks therefore query the database only for that node,
 * and only if the cache has not already marked it loaded. A volume or directory load fetches every
 * row under its path at once, builds nodes with their versions, and marks each container beneath
 * as loaded. Search fills a separate CloudStorage from one filtered query instead of this one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DorbeVex.Common;
using DorbeVex.Common.DB;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Library.Core;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.Recovery {
    public class CloudStorage : Storage, ICloudStorage, IVersionProvider {

	    private readonly Account account;
	    private readonly IDatabase db;
        /// <summary>
        /// Node most recently passed to Get, GetFiles or GetDirectories. The system, volume and
        /// directory callbacks return early for any other node, so enumerating a parent loads
        /// nothing else.
        /// </summary>
        private Node loadingNode;

	    /// <summary>
	    /// Tracks which nodes are loaded and holds each file's version list. Refresh() replaces it
	    /// entirely, and Refresh(Node) removes one node.
	    /// </summary>
	    private StorageCache cache = new StorageCache();
	    private ChildrenSeparator childrenSeparator  = new ChildrenSeparator();

	    public CloudStorage(INodeFactory factory, Account account): base(factory)
	    {
		    Guard.AgainstNull(factory, nameof(factory));
		    Guard.AgainstNull(account, nameof(account));

		    this.account = account;
		    this.db = DBManager.DbConfig();
	    }

	    /// <summary>
	    /// GetFiles and GetDirectories do the same work, so all three return every child of parent,
	    /// containers and files alike, after any needed load.
	    /// </summary>
	    public override IEnumerable<Node> Get(Node parent)
	    {
		    loadingNode = parent;
		    parent.EnumerateWith(this);
		    return parent.Children;
	    }

	    public override IEnumerable<Node> GetFiles(Node parent)
	    {
		    loadingNode = parent;
		    parent.EnumerateWith(this);
		    return parent.Children;
	    }

	    public override IEnumerable<Node> GetDirectories(Node parent)
	    {
		    loadingNode = parent;
		    parent.EnumerateWith(this);
		    return parent.Children;
	    }

	    public override void Refresh(Node node)
	    {
		    node.Refresh();
		    // Removing the node from the cache makes the next Get on it query the database instead
		    // of returning early.
		    cache.Unload(node);
	    }

	    public override void Refresh()
	    {
		    base.Refresh();
		    cache = new StorageCache();
	    }

	    public override bool Exists(Node node)
	    {
		    if (node == null)
			    return false;

		    // A node counts as existing if the cache has it loaded or reports its containers as
		    // loaded. A null node never exists.
		    return cache.IsLoaded(node) || cache.AreContainersLoadedFor(node);
	    }

	    public override List<NodeVersion> GetVersions(Node node)
	    {
		    return cache.GetVersions(node);
	    }

	    public Node Search(Filter filter)
	    {
		    var searchRequest = new SearchRequest
		    {
			    BackupDateFrom = filter.BackupDateFrom,
			    BackupDateTo = filter.BackupDateTo,
			    FileName = filter.FileName,
			    FileExtensions = filter.FileExtensions,
			    FileSizeInKbFrom = filter.FileSizeInKbFrom,
			    FileSizeInKbTo = filter.FileSizeInKbTo
		    };

		    return Search(searchRequest);
	    }

		public override Node Search(SearchRequest searchRequest)
        {
		    if (searchRequest == null)
			    throw new ArgumentNullException(nameof(searchRequest));

		    // An extension of ".*" means any extension, so only the name is wrapped in wildcards.
		    // Otherwise the extension follows a second wildcard: name "report" with ".pdf" gives
		    // %report%.pdf, with both parts passed through SqlLike.
		    var searchQueryParam = searchRequest.FileExtensions == ".*"
			    ? $"%{searchRequest.FileName.SqlLike()}%"
			    : $"%{searchRequest.FileName.SqlLike()}%{searchRequest.FileExtensions.SqlLike()}";

            // The ORDER BY keeps all rows of one file on one system next to each other, newest
            // first. The grouping loop below depends on that order.
            var query = $@"
SELECT tSysName, tClientFname, tVlistpk, tDeltapk, tDateClient, tSpace 
FROM tbl_Recover 
WHERE id_account = ? 
	AND tDateClient >= ? AND tDateClient < ? 
	AND tClientFname LIKE ? 
	AND tSpace >= ? 
	AND tSpace <= ? 
ORDER BY tSysName, tClientFname, tDateClient DESC";

            // Only the date parts of the range are passed, so the exclusive upper bound is the
            // midnight after BackupDateTo.
            var rows = db.ExecuteQuery(query, account.Id, searchRequest.BackupDateFrom.Date, searchRequest.BackupDateTo.Date.AddDays(1), searchQueryParam, searchRequest.FileSizeInKbFrom, searchRequest.FileSizeInKbTo);

		    Node fileNode = null;
		    List<NodeVersion> fileVersions = null;
		    // Systems are matched case-insensitively, so tSysName values that differ only in case
		    // share one system node.
		    var systemsStatedCache = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);

		    // Cache all systems, volumes and versions for found files
		    var cloudStorage = new CloudStorage(factory, account);
		    // Results go into a fresh instance. Marking it, and each system and volume it creates,
		    // as loaded stops its callbacks from running the full loads when the result tree is
		    // browsed.
		    cloudStorage.cache.MarkLoaded(cloudStorage);
		    foreach (var row in rows)
		    {
			    var sysName = (string)row["tSysName"];
			    Node systemNode;
			    if (!systemsStatedCache.TryGetValue(sysName, out systemNode))
			    {
				    systemNode = factory.NewSystem(sysName, cloudStorage);
				    systemsStatedCache.Add(sysName, systemNode);
				    cloudStorage.Add(systemNode);
				    cloudStorage.cache.MarkLoaded(systemNode);
			    }

			    var clientName = (string)row["tClientFname"];
			    // The volume name is the first non-empty segment of tClientFname after splitting
			    // on Path.Separator.
			    var volumeName = clientName.Split(Path.Separator, StringSplitOptions.RemoveEmptyEntries)[0];

			    var volumeNode = systemNode[volumeName];
			    if (volumeNode == null)
			    {
				    volumeNode = factory.NewVolume(volumeName, cloudStorage);
				    systemNode.Add(volumeNode);
				    cloudStorage.cache.MarkLoaded(volumeNode);
                }


			    // A row starts a new file when there is no current file or the system changed. It
			    // also starts one when the current file's path, with the system node's path and
			    // one separator character removed, differs from tClientFname.
			    var isNewFileNode = fileNode == null || fileNode.TopParent() != systemNode || fileNode.Path.Remove(0, volumeNode.Parent.Path.Length + 1) != clientName;
			    if (isNewFileNode)
			    {
				    // Versions gathered for the previous file are saved before fileNode is
				    // replaced.
				    if (fileVersions != null)
					    cloudStorage.cache.SetVersions(fileNode, fileVersions);
                    
				    var fileNodePath = $"{System.IO.Path.DirectorySeparatorChar}{systemNode.Name}{System.IO.Path.DirectorySeparatorChar}{clientName}";
				    fileNode = new Path(volumeNode, fileNodePath).Create();
				    fileVersions = new List<NodeVersion>();
			    }

			    var ver = new NodeVersion(fileNode, Convert.ToString(row["tVlistpk"]), Convert.ToString(row["tDeltapk"]), Convert.ToDateTime(row["tDateClient"]), Convert.ToUInt64(row["tSpace"]).KB());

			    // Rows are newest first, so a file's first row becomes its current version unless
			    // the node already had one.
			    if(isNewFileNode && fileNode.CurrentVersion == null) {
				    fileNode.CurrentVersion = ver;
			    }

			    fileVersions.Add(ver);
		    }

		    // store the versions of the last file node
		    if (fileVersions != null)
			    cloudStorage.cache.SetVersions(fileNode, fileVersions);
            
		    return cloudStorage;
	    }

	    public override ulong SizeOf(Node node)
	    {
		    if (node == null)
			    return 0;
		    // Size comes only from the current version, so a node without one reports 0.
		    if (node.CurrentVersion == null)
			    return 0;
		    return node.CurrentVersion.Size;
	    }

        public override void OnFile(Node file)
        {
        }

        public override void OnDirectory(Node directory)
	    {
		    // Only the node requested through Get is loaded; other directories reached during
		    // enumeration are skipped.
		    if (loadingNode != directory)
			    return;
		    if (cache.IsLoaded(directory))
			    return;

		    var rootDirectory = directory.TopParent();

		    // The LIKE pattern is the directory's path relative to its system plus a trailing
		    // wildcard. It therefore returns rows for every file beneath the directory, including
		    // those in subdirectories.
		    var query = "SELECT * FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath LIKE ? ORDER BY tClientFname, tDateClient DESC";

		    var rows = db.ExecuteQuery(query, account.Id, rootDirectory.Name, $"{directory.RelativePathTo(rootDirectory)}%");

		    Cache(directory, rows, rootDirectory.Name);
	    }

        public override void OnVolume(Volume volume)
        {
		    if (loadingNode != volume)
			    return;
		    if (cache.IsLoaded(volume))
			    return;

		    var query = $"SELECT * FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath LIKE ? ORDER BY tClientFname, tDateClient DESC";

		    // A volume's parent is its system, so the parent's name filters tSysName.
		    var rows = db.ExecuteQuery(query, account.Id, volume.Parent.Name, $"{volume.RelativePathTo(volume.Parent)}%");

		    Cache(volume, rows, volume.Parent.Name);
	    }

        public override void OnSystem(Node system)
        {
		    if (loadingNode != system)
			    return;
		    if (cache.IsLoaded(system))
			    return;

		    // Folder paths containing a colon are treated as drive-style volumes and cut to their
		    // first two characters. Other paths become volumes named by their first segment.
		    var queryWithVolumes = @"SELECT DISTINCT LEFT(tFolderPath, 2) AS Volume FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath LIKE '%:%' ORDER BY 1";
		    var queryWithoutVolumes = @"SELECT DISTINCT tFolderPath AS Volume FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath NOT LIKE '%:%' ORDER BY 1";

		    var rowsWithVolumes = db.ExecuteQuery(queryWithVolumes, account.Id, system.Name);
		    var rowsWithoutVolumes = db.ExecuteQuery(queryWithoutVolumes, account.Id, system.Name);

		    foreach (var row in rowsWithVolumes)
		    {
			    var volume = (string)row["Volume"];
			    system.Add(factory.NewVolume(volume, this));
		    }

		    foreach (var row in rowsWithoutVolumes)
		    {
			    var folderPath = (string)row["Volume"];
			    var volume = folderPath.Split(Path.Separator, StringSplitOptions.RemoveEmptyEntries)[0];
			    if (system[volume] == null)
				    system.Add(factory.NewVolume(volume, this));
		    }

		    // If a query throws, this line is never reached, so the system stays unloaded and a
		    // later Get queries again.
		    cache.MarkLoaded(system);
	    }

        public override void OnStorage(Node storage)
        {
		    // Reacts only to this storage itself. It adds the account's distinct system names as
		    // top-level children.
		    if (storage != this)
			    return;
		    if (cache.IsLoaded(this))
			    return;

		    var columnName = "tSysName";
		    var query = $"SELECT DISTINCT {columnName} FROM tbl_Recover WHERE id_account = ? ORDER BY {columnName}";

		    var rows = db.ExecuteQuery(query, account.Id);

		    foreach (var row in rows)
			    Add(factory.NewSystem((string)row[columnName], this));

		    cache.MarkLoaded(this);
	    }

        public override bool Break => false;

	    List<Node> ICloudStorage.GetRootNodes()
        {
		    return new List<Node>(Children);
	    }

	    List<Node> ICloudStorage.GetContainerNodesFor(Node node)
        {
		    if (node == null)
			    return new List<Node>();

		    return childrenSeparator.ContainerChildrenOf(node);
	    }

	    List<Node> ICloudStorage.GetTerminalNodesFor(Node node)
        {
		    if (node == null)
			    return new List<Node>();

		    return childrenSeparator.TerminalChildrenOf(node);
	    }

	    ListViewItemData ICloudStorage.GetSubItemsFor(Node node)
        {
		    if (node == null)
                return new ListViewItemData(0);

		    // The four sub-items follow the order of GetColumnNames: name, date of the current
		    // version, its size, and a type looked up from the extension.
		    var subItems = new ListViewItemData(4) {
			    Tag = node
			    };
		    subItems.SubItems[0] = node.Name;
		    subItems.SubItems[1] = node.CurrentVersion.DateTime.ToString(CultureInfo.CurrentUICulture);
		    subItems.SubItems[2] = node.CurrentVersion.SizeString();
		    subItems.SubItems[3] = FileInfoService.GetFileTypeByExtension( node.DotExtension );
		    // A node whose checked state is unset is shown as checked.
		    subItems.IsChecked = node.IsChecked ?? true;
		    return subItems;
	    }

	    string[] ICloudStorage.GetColumnNames()
        {
		    return new[] {
			    Resources.lv_Name, Resources.lv_DateModified, Resources.lv_Size, Resources.lv_Type
			    };
	    }

	    int ICloudStorage.GetColumnWidth(string columnName)
        {
		    // Every column gets the same width of 120, whatever its name.
		    return 120;
	    }

	    bool ICloudStorage.HasContainerNodesFor(Node node)
        {
		    return node != null && node.HasContainerNodes;
	    }

	    public List<Node> GetCheckedFiles()
        {
		    var processor = new CheckedFilesCollector();
		    EnumerateWith(processor);
		    return processor.Files;
	    }

	    int IVersionProvider.GetVersionColumn()
        {
		    // Index 1 matches the date-modified column in GetColumnNames.
		    return 1;
	    }

	    System.Array IVersionProvider.GetVersionsForItem(object item)
        {
		    var node = item as Node;
		    // Items that are not nodes, and nodes without versions, give an empty array rather
		    // than null.
		    return node?.Versions ?? new object[0];
	    }

	    object IVersionProvider.GetCurrentVersion(object item)
        {
		    var node = item as Node;
		    return node?.CurrentVersion;
	    }

	    void IVersionProvider.SetCurrentVersion(object item, object currentVersion)
        {
		    var node = item as Node;
		    var version = currentVersion as NodeVersion;
		    if (node == null || version == null)
			    return;

		    node.CurrentVersion = version;
		}
        

        /// <summary>
        /// Will inflate loaded volume or directory with data loaded from database, caches children nodes and their versions, terminal and non terminal
        /// </summary>
        /// <param name="node">Volume or directory node being loaded</param>
        /// <param name="rows">Node data for each version</param>
        /// <param name="sysName">Name of system node</param>
        private void Cache(Node node, IEnumerable<DatabaseRow> rows, string sysName)
        {
	        Node currentFile = null;
	        List<NodeVersion> currentFileVersions = null;

	        foreach (var row in rows)
	        {
		        var refPath = (string)row["tClientFname"];

		        // A new file starts when the path relative to the system node differs from
		        // the row path; rows must be sorted by path for versions to group.
		        var isNewFile = currentFile == null || currentFile.RelativePathTo(currentFile.TopParent()) != refPath;

		        if (isNewFile)
		        {
			        if (currentFileVersions != null)
				        cache.SetVersions(currentFile, currentFileVersions);

			        currentFile = new Path(node, $"\\{sysName}\\{refPath}").Create(); // add all parenthood nodes (Systems, Volumes)
			        currentFileVersions = new List<NodeVersion>();
		        }

		        var ver = new NodeVersion(currentFile,
			        Convert.ToString(row["tVlistpk"]),
			        Convert.ToString(row["tDeltapk"]),
			        Convert.ToDateTime(row["tDateClient"]),
			        Convert.ToUInt64(row["tSpace"]).KB());

		        if(isNewFile && currentFile.CurrentVersion == null) {
			        currentFile.CurrentVersion = ver; // first db row IS expected to be the latest version
		        }

		        currentFileVersions.Add(ver);
	        }

	        if (currentFileVersions != null)
		        cache.SetVersions(currentFile, currentFileVersions);

	        // The prefix query has already fetched everything under this node. So the node and
	        // every container found beneath it are marked loaded, and later Get calls on those
	        // subdirectories skip the database.
	        cache.MarkLoaded(node);

			var nodeSeparator = new NodeSeparator();
	        node.EnumerateWith(nodeSeparator);

		    foreach (var container in nodeSeparator.Dirs)
			    cache.MarkLoaded(container);
		}
        
	    protected override Node Clone()
	    {
		    // The clone shares the factory and account but starts with a new, empty cache.
		    return new CloudStorage(factory, account);
	    }
	}
}
