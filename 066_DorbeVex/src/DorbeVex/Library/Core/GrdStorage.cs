/*
 * Serves a tree of systems, volumes, folders and file versions for one account from rows of
 * tbl_Recover, loading each level only when it is enumerated. A Get call stores the parent in
 * loadingNode and enumerates it with this storage as the visitor. The matching On callback queries
 * only when that node is the one being loaded and the StorageCache has not yet marked it loaded;
 * it then adds children and marks the node. File rows are grouped into runs by client file name,
 * each run becoming one path node whose versions go into the cache. Search builds a separate tree
 * owned by a fresh storage.
 */
using System;
using System.Collections.Generic;
using CalnoNo;
using DorbeVex.Common;
using DorbeVex.Library;
using DorbeVex.Library.FileSystem.Enumerators;
using DorbeVex.Library.WSClientService;

namespace DorbeVex.Library.Core
{
    public class GrdStorage : Storage
    {
        /// <summary>
        /// The account whose id filters every query this storage runs.
        /// </summary>
        private readonly Account account;
        /// <summary>
        /// The node most recently requested through Get, GetFiles or GetDirectories; callbacks for
        /// any other node visited during the same enumeration return early, so only the requested
        /// level is loaded.
        /// </summary>
        private Node loadingNode;
        /// <summary>
        /// SizeOf reads a file size from here when a node has no current version.
        /// </summary>
        private readonly Dictionary<Node, global::DorbeVex.Library.WSClientService.FileInfo> files = new Dictionary<Node, global::DorbeVex.Library.WSClientService.FileInfo>();
        /// <summary>
        /// Records which nodes are loaded and holds the version list for each path node; Refresh()
        /// replaces it with an empty one.
        /// </summary>
        private StorageCache cache = new StorageCache();

        public GrdStorage(INodeFactory factory, Account account)
            :base(factory)
        {
            Guard.AgainstNull(factory, "factory");
            Guard.AgainstNull(account, "account");
            this.account = account;
        }

        /// <summary>
        /// All three getters work the same way: the result is whatever children the parent has
        /// after enumeration has loaded it, files and directories alike.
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

        /// <summary>
        /// Unloading the node from the cache after refreshing it makes the next enumeration query
        /// the database again instead of returning early.
        /// </summary>
        public override void Refresh(Node node)
        {
            node.Refresh();
            cache.Unload(node);
        }

        /// <summary>
        /// A new cache drops every loaded mark and version list at once.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            cache = new StorageCache();
        }

        /// <summary>
        /// A node counts as existing when the cache has it marked loaded or reports its containers
        /// loaded; null gives false.
        /// </summary>
        public override bool Exists(Node node)
        {
            if (node == null)
            {
                return false;
            }
            return (cache.IsLoaded(node) || cache.AreContainersLoadedFor(node));
        }

        public override List<NodeVersion> GetVersions(Node node)
        {
            return cache.GetVersions(node);
        }

        /// <summary>
        /// Runs one filtered query and builds a standalone tree of system, volume and path nodes
        /// attached to a new GrdStorage; only the system nodes are returned.
        /// </summary>
        public override IList<Node> Search(SearchRequest searchRequest)
        {
            if (searchRequest == null)
            {
                throw new ArgumentNullException("searchRequest");
            }

            string fileName;
            // With ".*" any extension matches and the name may sit anywhere; otherwise the pattern
            // must end with the extension, e.g. FileName "rep" and ".pdf" give "%rep%.pdf" if
            // SqlLike leaves both unchanged.
            if (searchRequest.FileExtensions == ".*")
            {
                fileName = string.Format("%{0}%", searchRequest.FileName.SqlLike());
            } else
            {
                fileName = string.Format("%{0}%{1}", searchRequest.FileName.SqlLike(), searchRequest.FileExtensions.SqlLike());
            }
                
            string sql = @"
SELECT tSysName, tClientFname, tVlistpk, tDeltapk, tDateClient, tSpace 
FROM tbl_Recover 
WHERE id_account = ? 
	AND tDateClient BETWEEN ? AND ? 
	AND tClientFname LIKE ? 
	AND tSpace >= ? 
	AND tSpace <= ? 
ORDER BY tSysName, tClientFname, tDateClient DESC";

            // The range runs from midnight of the first day to the last moment of the final day.
            List<DatabaseRow> rows = 
                DBManager.ExecuteQuery(
                    sql, 
                    account.id,
                    searchRequest.BackupDateFrom.Date,
                    searchRequest.BackupDateTo.Date.AddDays(1).AddTicks(-1), 
                    fileName,
                    searchRequest.FileSizeInKbFrom,
                    searchRequest.FileSizeInKbTo);

            // path and nodeVersions carry the current run of rows from one iteration to the next;
            // the ORDER BY keeps rows of one file together, newest first.
            Node path = null;
            List<NodeVersion> nodeVersions = null;

            List<Node> nodes = new List<Node>();
            Dictionary<string, Node> systems = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);

            // The result tree belongs to a fresh storage, so marking its nodes loaded leaves this
            // instance's cache untouched.
            GrdStorage storage = new GrdStorage(factory, account);

            foreach (DatabaseRow row in rows)
            {
                string sysName = (string)row["tSysName"];
                Node sys;

                if (!systems.TryGetValue(sysName, out sys))
                {
                    sys = factory.NewSystem(sysName, storage);
                    systems.Add(sysName, sys);
                    nodes.Add(sys);
                    // Marking the new system loaded in the result storage's cache makes Exists
                    // report it and keeps later loads from querying it.
                    storage.cache.MarkLoaded(sys);
                }

                string clientFileName = (string)row["tClientFname"];
                // The first non-empty segment of the client file name becomes the volume name; a
                // name whose first segment is "C:" is placed under volume "C:".
                string volumnProcessed = clientFileName.Split(Path.Separator, StringSplitOptions.RemoveEmptyEntries)[0];

                Node volume = sys[volumnProcessed];

                if (volume == null)
                {
                    volume = factory.NewVolume(volumnProcessed, storage);
                    sys.Add(volume);
                    storage.cache.MarkLoaded(volume);
                }

                // A new run starts when there is no path yet or when the current path, with the
                // system's path and one separator removed from its front, no longer equals this
                // row's client file name.
                bool newBackup = (path == null || path.Path.Remove(0, volume.Parent.Path.Length + 1) != clientFileName); 

                if (newBackup)
                {
                    // The finished run's versions are stored before its path variable is replaced.
                    if (nodeVersions != null)
                    {
                        storage.cache.SetVersions(path, nodeVersions);
                    }                    

                    path = new Path(volume, sys.Name + "\\" + clientFileName)
                        .Create();

                    nodeVersions = new List<NodeVersion>();
                }

                NodeVersion nodeVersion = new NodeVersion(
                                            path,
                                            Convert.ToString(row["tVlistpk"]),
                                            Convert.ToString(row["tDeltapk"]), 
                                            Convert.ToDateTime(row["tDateClient"]), 
                                            Convert.ToUInt64(row["tSpace"]).KB());

                // Only the first row of a run becomes the current version; because dates sort
                // descending within a file, that is its newest backup.
                if (newBackup)
                {
                    path.CurrentVersion = nodeVersion;
                }

                nodeVersions.Add(nodeVersion);
            }

            // The loop only stores a run when the next one begins, so the last run is stored here;
            // with no rows nodeVersions stays null and nothing is stored.
            if (nodeVersions != null)
            {
                storage.cache.SetVersions(path, nodeVersions);
            }

            return nodes;
        }

        /// <summary>
        /// Uses the current version's size first and falls back to the files dictionary; a null or
        /// unknown node gives 0.
        /// </summary>
        public override ulong SizeOf(Node node)
        {
            if (node == null)
            {
                return 0;
            }

            if (node.CurrentVersion != null) 
            {
                return node.CurrentVersion.Size;
            }

            global::DorbeVex.Library.WSClientService.FileInfo fileInfo;

            if (!files.TryGetValue(node, out fileInfo))
            {
                return 0;
            }

            return (ulong)fileInfo.FileSize;
        }

        /// <summary>
        /// Files need no loading of their own; Cache creates them while loading their directory or
        /// volume.
        /// </summary>
        public override void OnFile(Node file)
        {
        }

        /// <summary>
        /// Loads only the requested directory, and only once, fetching rows whose folder path
        /// starts with the directory's path relative to its system.
        /// </summary>
        public override void OnDirectory(Node directory)
        {
            if (loadingNode != directory)
            {
                return;
            }

            if (cache.IsLoaded(directory))
            {
                return;
            }

            // The ancestor returned by TopParent(1) supplies the system name for the query and the
            // base for the relative path.
            Node sys = directory.TopParent(1);
            string query = "SELECT * FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath LIKE ? ORDER BY tClientFname, tDateClient DESC";
            // The trailing % makes the prefix match cover subfolders too, so one query brings in
            // the directory's whole subtree.
            IList<DatabaseRow> rows = DBManager.ExecuteQuery(query, account.id, sys.Name, string.Format("{0}%", directory.RelativePathTo(sys)));

            Cache(directory, rows, sys.Name);
        }

        public override void OnVolume(Volume volume)
        {
            if (loadingNode != volume)
            {
                return;
            }

            if (cache.IsLoaded(volume)) 
            {
                return;
            }

            string query = string.Format("SELECT * FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath LIKE ? ORDER BY tClientFname, tDateClient DESC");
            // Same as OnDirectory, with the volume's parent acting as the system.
            IList<DatabaseRow> rows = DBManager.ExecuteQuery(query, account.id, volume.Parent.Name, string.Format("{0}%", volume.RelativePathTo(volume.Parent)));

            Cache(volume, rows, volume.Parent.Name);
        }

        /// <summary>
        /// Groups the rows into one path node per client file name under node, with the same run
        /// logic as Search, then marks node and the directories the separator visits as loaded,
        /// since the prefix query already fetched their rows.
        /// </summary>
        private void Cache(Node node, IEnumerable<DatabaseRow> rows, string sysName)
        {
            Node path = null;
            List<NodeVersion> nodeVersions = null;

            foreach (DatabaseRow row in rows)
            {
                string clientFileName = (string)row["tClientFname"];
                // Here the run key is the path relative to node's TopParent(1) ancestor rather
                // than the system-stripped text used in Search.
                bool newBackup = (path == null || path.RelativePathTo(node.TopParent(1)) != clientFileName);

                if (newBackup)
                {
                    if (nodeVersions != null)
                    {
                        cache.SetVersions(path, nodeVersions);
                    }

                    // Creates the path node under node from the text "\system\clientFileName".
                    path = new Path(node, string.Format(@"\{0}\{1}", sysName, clientFileName))
                                .Create();

                    nodeVersions = new List<NodeVersion>();
                }

                NodeVersion nodeVersion = new NodeVersion(path, Convert.ToString(row["tVlistpk"]), Convert.ToString(row["tDeltapk"]), Convert.ToDateTime(row["tDateClient"]), Convert.ToUInt64(row["tSpace"]).KB());

                if (newBackup)
                {
                    path.CurrentVersion = nodeVersion;
                }

                nodeVersions.Add(nodeVersion);
            }

            if (nodeVersions != null)
            {
                cache.SetVersions(path, nodeVersions);
            }

            // The separator built next has no explorer, so enumerating node with it only collects
            // nodes and triggers no further loading.
            cache.MarkLoaded(node);

            NodeSeparator separator = new NodeSeparator();
            node.EnumerateWith(separator);

            foreach (Node child in separator.Dirs)
            {
                cache.MarkLoaded(child);
            }            
        }

        /// <summary>
        /// Lists volumes for the requested system with two queries: folder paths containing ':'
        /// give their first two characters, e.g. "C:\Data" gives "C:", and the other paths give
        /// their first segment.
        /// </summary>
        public override void OnSystem(Node system)
        {
            if (loadingNode != system)
            {
                return;
            }

            if (cache.IsLoaded(system))
            {
                return;
            }
           
            string sqlVolumns = "SELECT DISTINCT LEFT(tFolderPath, 2) AS Volume FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath LIKE '%:%' ORDER BY 1";
            string sqlNVolumns = "SELECT DISTINCT tFolderPath AS Volume FROM tbl_Recover WHERE id_account = ? AND tSysName = ? AND tFolderPath NOT LIKE '%:%' ORDER BY 1";

            IList<DatabaseRow> rows = DBManager.ExecuteQuery(sqlVolumns, account.id, system.Name);
            IList<DatabaseRow> rows1 = DBManager.ExecuteQuery(sqlNVolumns, account.id, system.Name);

            foreach (DatabaseRow row in rows)
            {
               string volumeName = (string)row["Volume"];
               system.Add(factory.NewVolume(volumeName, this));
            }

            foreach (DatabaseRow row in rows1)
            {
                string volumeName = (string)row["Volume"];
                string[] split = volumeName.Split(Path.Separator, StringSplitOptions.RemoveEmptyEntries);

                // The second query's segments can repeat each other or a name from the first
                // query, so a volume is added only if the system has none by that name.
                if (system[split[0]] == null)
                {
                    system.Add(factory.NewVolume(split[0], this));
                }
            }

            cache.MarkLoaded(system);      

        }

        /// <summary>
        /// Loads the list of systems once, only when the node enumerated is this storage itself.
        /// </summary>
        public override void OnStorage(Node storage)
        {
            if (storage != this)
            {
                return;
            }

            if (cache.IsLoaded(this))
            {
                return;
            }

            string field = "tSysName";
            // The same column name is used both to select distinct values and to order them.
            string sql = string.Format("SELECT DISTINCT {0} FROM tbl_Recover WHERE id_account = ? ORDER BY {0}", field);

            IList<DatabaseRow> rows = DBManager.ExecuteQuery(sql, account.id);

            foreach (DatabaseRow row in rows)
            {
                Add(factory.NewSystem((string)row[field], this));
            }

            cache.MarkLoaded(this);
        }

        /// <summary>
        /// The clone shares the factory and account but starts with an empty cache and no loading
        /// node.
        /// </summary>
        protected override Node Clone()
        {
            return new GrdStorage(factory, account);
        }
    }
}
