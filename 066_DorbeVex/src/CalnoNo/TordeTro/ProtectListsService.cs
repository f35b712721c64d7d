/*
 * Keeps a user's protect lists in the database in step with in-memory ProtectManager objects. The
 * add and remove entry points load the stored lists into two managers with LoadToManager, apply
 * the changes to the explicit-file manager, and hand both managers to SaveProtectLists.
 * SaveProtectLists writes explicit files to tbl_protect, folders to tbl_dirlist, and then the
 * live-protect flags on tbl_protect. Each save step reads the user's current rows, collects record
 * ids into comma-separated lists, runs one DELETE or UPDATE per non-empty list, and inserts the
 * names that are not yet stored. Read helpers return explicit files, live files and summed sizes,
 * and DeleteFromServer clears protect and cache rows for files whose selected backups are removed.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Text;
using CalnoNo.TreeView.FSProviders;

using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Summary description for ProtectService.
    /// </summary>
    public sealed class ProtectListsService
    {
        /// <summary>
        /// Keeps the class from being instantiated; every method in it is static.
        /// </summary>
        private ProtectListsService()
        {
        }



        /// <summary>
        /// Add files and/or folders to protect.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="fileNames"></param>
        /// <param name="dirNames"></param>
        public static void AddToProtectLists(string username, StringCollection fileNames, StringCollection dirNames)
        {
            // Returns before any database work when both collections are empty; a null collection
            // throws here instead.
            if (fileNames.Count == 0 && dirNames.Count == 0) return;

            // Two managers are needed: this one holds explicit files and folders, while the live
            // one only carries the stored live list back to the save so the live flags can be
            // rewritten.
            CalnoNo.TreeView.ProtectManager pManager = new CalnoNo.TreeView.ProtectManager();
            CalnoNo.TreeView.ProtectManager liveProtectManager = new CalnoNo.TreeView.ProtectManager();
            // LoadToManager clears pManager first, so the additions below are applied on top of
            // exactly what the database holds now.
            LoadToManager(username, pManager, liveProtectManager);
            pManager.DataProvider = new DorbeVex.Client.Library.Backup.FSDataProvider();

            foreach (string fileName in fileNames)
            {
                pManager.AddProtectFile(fileName);
            }
            foreach (string dirName in dirNames)
            {
                pManager.AddProtectDir(dirName);
            }

            // Writes the whole state back, not just the added names; pManager drives tbl_protect
            // and tbl_dirlist, and liveProtectManager drives the live flags.
            SaveProtectLists(username, pManager, liveProtectManager);
        }



        /// <summary>
        /// Remove files and/or folders from protect lists.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="fileNames"></param>
        /// <param name="dirNames"></param>
        public static void RemoveFromProtectLists(string username, StringCollection fileNames, StringCollection dirNames)
        {
            // Same early return as in AddToProtectLists: with nothing to remove, no rows are read
            // or written.
            if (fileNames.Count == 0 && dirNames.Count == 0) return;

            CalnoNo.TreeView.ProtectManager pManager = new CalnoNo.TreeView.ProtectManager();
            CalnoNo.TreeView.ProtectManager liveProtectManager = new CalnoNo.TreeView.ProtectManager();
            // Loading first means the removals below work against the stored lists, and everything
            // not removed is saved back unchanged.
            LoadToManager(username, pManager, liveProtectManager);
            pManager.DataProvider = new DorbeVex.Client.Library.Backup.FSDataProvider();

            foreach (string fileName in fileNames)
            {
                pManager.RemoveProtectFile(fileName);
            }
            foreach (string dirName in dirNames)
            {
                pManager.RemoveProtectDir(dirName);
            }

            // The save deletes or demotes the rows for names that are no longer in the lists.
            SaveProtectLists(username, pManager, liveProtectManager);
        }



        /// <summary>
        /// Save protect lists to DB.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="protectManager"></param>
        /// <param name="liveProtectManager"></param>
        public static void SaveProtectLists(string username, CalnoNo.TreeView.ProtectManager protectManager, CalnoNo.TreeView.ProtectManager liveProtectManager)
        {
            // Order matters: this step deletes rows and inserts new ones as not live, and the live
            // save that runs last resets and re-marks the live flags, so the flags end up matching
            // liveProtectManager.
            Save_tbl_protect(username, protectManager);
            // Folders are stored in their own table and do not depend on the tbl_protect rows
            // written above.
            Save_tbl_dirlist(username, protectManager);
            // A null live manager skips this step, leaving the live flags as they were.
            Save_tbl_protect_LiveProtect(username, liveProtectManager);
        }



        /// <summary>
        /// Rewrites the bLiveProtected flags for one user: it clears them all, then re-marks the
        /// rows named by the live manager, and it inserts any live file that has no row yet.
        /// </summary>
        private static void Save_tbl_protect_LiveProtect(string username, CalnoNo.TreeView.ProtectManager liveProtectManager)
        {
            // LoadToManager also accepts a null live manager, so callers can skip live handling
            // entirely.
            if (liveProtectManager == null) return;

            const string UpdateSQL =
                @"UPDATE  tbl_protect
				SET     bLiveProtected = false
				WHERE   tUsername = ?";
            // Every live flag for the user is cleared first; a file dropped from the live list
            // keeps its row but loses the flag.
            DBManager.ExecuteNonQuery(UpdateSQL, username);

            // OleDb binds ? placeholders by position, so the parameter array below must stay in
            // the order name, user, size; the two constant true values make each inserted row both
            // explicit and live.
            OleDbCommand cmdInsert = new OleDbCommand(
                @"INSERT INTO tbl_protect
                      (tFname, tUsername, explicitlyProtected, filesize, bLiveProtected)
				VALUES     (?,?,true,?, true)");

            OleDbParameter jalderiaFname = new OleDbParameter("tFname", OleDbType.VarWChar);
            OleDbParameter jalderiaUsername = new OleDbParameter("tUsername", OleDbType.VarWChar);
            OleDbParameter jalderiaFilesize = new OleDbParameter("filesize", OleDbType.BigInt);
            // One parameter set is reused for every insert; only the values change on each pass of
            // the loop.
            OleDbParameter[] prms = { jalderiaFname, jalderiaUsername, jalderiaFilesize };

            const string SelectSQL =
                @"SELECT
							recordid,
							tFname
						FROM
							tbl_protect
						WHERE
							tUsername = ?";

            // Read after the reset, so it holds every row for the user, explicit or not, together
            // with the ids used in the final update.
            DataTable dtCurrentProtectList = DBManager.GetDataTableWithParameters(SelectSQL, username);

            StringBuilder sbExisting = new StringBuilder();

            // Each live file is searched linearly in the table; a match records its id for the
            // bulk update, and a miss becomes an insert.
            foreach (string fName in liveProtectManager.ProtectedFilesNotSorted)
            {
                bool inDB = false;

                foreach (DataRow row in dtCurrentProtectList.Rows)
                {
                    // The cast expects an integer id column; a DBNull or a wider type would throw.
                    int recordid = (int)row["recordid"];
                    string name = (string)row["tFname"];

                    if (name == fName)
                    {
                        // A comma goes before every id but the first, so ids 4 and 9 build "4, 9"
                        // for the IN list.
                        if (sbExisting.Length > 0) sbExisting.Append(", ");
                        sbExisting.Append(recordid);

                        inDB = true;
                        // The search stops at the first row with that name, so if a name appears
                        // twice only the first row is re-marked.
                        break;
                    }
                }

                // The comparison above is an exact, case-sensitive string match, so a name that
                // differs only in case from a stored one is inserted as a new row.
                if (!inDB)
                {
                    jalderiaFname.Value = fName;
                    jalderiaUsername.Value = username;
                    // The file size is taken at insert time, and the size of an existing row is
                    // not refreshed here.
                    jalderiaFilesize.Value = FileSystemCache.GetFileSize(fName, true);

                    DBManager.ExecuteNonQuery(cmdInsert, prms);
                }
            }

            // Update explicitlyProtected in DB from ProtectManager
            if (sbExisting.Length > 0)
            {
                // Matched rows get both flags set, so a file on the live list also becomes
                // explicitly protected.
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"UPDATE  tbl_protect
							SET     explicitlyProtected = true, bLiveProtected = true
							WHERE   recordid in ({0})", sbExisting));
            }
        }



        /// <summary>
        /// Reconciles tbl_protect with the explicit file list. Each stored row is kept, deleted,
        /// promoted to explicit or demoted to non-explicit, depending on whether it has a
        /// last-protect date, whether it was explicit, whether it is explicit now, and whether a
        /// protected folder covers it; names in the list that have no row are then inserted.
        /// </summary>
        private static void Save_tbl_protect(string username, CalnoNo.TreeView.ProtectManager protectManager)
        {
            const string DBSelectSQL =
                @"SELECT
							recordid,
							dLastprotecdate,
							explicitlyProtected,
							tFname
						FROM
							tbl_protect
						WHERE
							tUsername = ?";

            // All rows for the user are read, including non-explicit ones, because those can be
            // promoted or deleted too.
            DataTable dtCurrentProtectList = DBManager.GetDataTableWithParameters(DBSelectSQL, username);

            StringBuilder sbRemove = new StringBuilder();
            StringBuilder sbExplicitly = new StringBuilder();
            StringBuilder sbNotExplicitly = new StringBuilder();
            StringCollection existingList = new StringCollection();

            foreach (DataRow rowDatabase in dtCurrentProtectList.Rows)
            {
                int recordid = (int)rowDatabase["recordid"];
                string fName = (string)rowDatabase["tFname"];
                // A null dLastprotecdate decides whether an explicit row that is no longer
                // explicit is deleted outright or only demoted.
                bool nullDate = rowDatabase.IsNull("dLastprotecdate");
                bool oldExplicitly = (bool)rowDatabase["explicitlyProtected"];
                bool newExplicitly = protectManager.ProtectedFilesNotSorted.Contains(fName); // true when fName is in list
                bool isProtect = protectManager.IsProtectFile(fName); // true when fName is in any protected folder.

                // Collect list of existing files for cutting off new
                existingList.Add(fName);

                // Rows that were not explicit are handled the same way in this block and the next
                // whatever their date: they are promoted if now listed, deleted if no protected
                // folder covers them, and otherwise left alone.
                if (nullDate && !oldExplicitly)
                {
                    if (newExplicitly)
                    {
                        if (sbExplicitly.Length > 0) sbExplicitly.Append(", ");
                        sbExplicitly.Append(recordid);
                    }
                    else if (!isProtect)
                    {
                        if (sbRemove.Length > 0) sbRemove.Append(", ");
                        sbRemove.Append(recordid);
                    }
                }
                if (!nullDate && !oldExplicitly)
                {
                    if (newExplicitly)
                    {
                        if (sbExplicitly.Length > 0) sbExplicitly.Append(", ");
                        sbExplicitly.Append(recordid);
                    }
                    else if (!isProtect)
                    {
                        if (sbRemove.Length > 0) sbRemove.Append(", ");
                        sbRemove.Append(recordid);
                    }
                }
                // An explicit row with no last-protect date is deleted once it leaves the list,
                // even when a protected folder still covers it.
                if (nullDate && oldExplicitly == true)
                {
                    if (!newExplicitly)
                    {
                        if (sbRemove.Length > 0) sbRemove.Append(", ");
                        sbRemove.Append(recordid);
                    }
                }
                // This block also runs for non-explicit dated rows, but its inner test requires
                // oldExplicitly, so no id is appended to two lists.
                if (!nullDate)
                {
                    // Example: an explicit, dated row for a file that is now covered only by a
                    // protected folder is demoted to non-explicit; the same file without a folder
                    // is deleted.
                    if (oldExplicitly && !newExplicitly)
                    {
                        if (isProtect)
                        {
                            if (sbNotExplicitly.Length > 0) sbNotExplicitly.Append(", ");
                            sbNotExplicitly.Append(recordid);
                        }
                        else
                        {
                            if (sbRemove.Length > 0) sbRemove.Append(", ");
                            sbRemove.Append(recordid);
                        }
                    }
                }
            }

            // Each id lands in at most one of the three lists, so the delete and the two updates
            // never touch the same row.
            if (sbRemove.Length > 0)
            {
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"DELETE FROM tbl_protect
								WHERE     recordid in ({0})", sbRemove));
            }

            if (sbExplicitly.Length > 0)
            {
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"UPDATE  tbl_protect
							SET     explicitlyProtected = true
							WHERE   recordid in ({0})", sbExplicitly));
            }

            if (sbNotExplicitly.Length > 0)
            {
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"UPDATE  tbl_protect
							SET     explicitlyProtected = false
							WHERE   recordid in ({0})", sbNotExplicitly));

            }

            // New explicit rows start as not live; the live save that runs after this step sets
            // the flag where needed.
            OleDbCommand cmdInsert = new OleDbCommand(
                @"INSERT INTO tbl_protect
                      (tFname, tUsername, explicitlyProtected, filesize, bLiveProtected)
				VALUES     (?,?,true,?, false)");

            // Insert new protect files
            OleDbParameter jalderiaFname = new OleDbParameter("tFname", OleDbType.VarWChar);
            OleDbParameter jalderiaUsername = new OleDbParameter("tUsername", OleDbType.VarWChar);
            OleDbParameter jalderiaFilesize = new OleDbParameter("filesize", OleDbType.BigInt);
            OleDbParameter[] prms = { jalderiaFname, jalderiaUsername, jalderiaFilesize };

            // StringCollection.Contains compares names exactly and case-sensitively, so names are
            // only skipped when they are spelled identically to a stored row.
            foreach (string fName in protectManager.ProtectedFilesNotSorted)
            {
                if (existingList.Contains(fName)) continue;

                jalderiaFname.Value = fName;
                jalderiaUsername.Value = username;
                // The file size is taken when the row is created.
                jalderiaFilesize.Value = FileSystemCache.GetFileSize(fName, true);

                DBManager.ExecuteNonQuery(cmdInsert, prms);
            }
        }



        /// <summary>
        /// Returns only rows flagged explicit; rows kept only because a protected folder covers
        /// them are excluded.
        /// </summary>
        private static DataTable Get_tbl_protect(string username)
        {
            const string DBSelectSQL =
                @"SELECT
							tFname
						FROM
							tbl_protect
						WHERE
							tUsername = ? AND
							explicitlyProtected = true";

            return DBManager.GetDataTableWithParameters(DBSelectSQL, username);
        }



        /// <summary>
        /// Returns the rows flagged live, whether or not they are explicit.
        /// </summary>
        private static DataTable GetLive_tbl_protect(string userName)
        {
            const string SelectSQL =
                @"SELECT
							tFname
						FROM
							tbl_protect
						WHERE
							tUsername = ? AND
							bLiveProtected = true";

            return DBManager.GetDataTableWithParameters(SelectSQL, userName);
        }



        /// <summary>
        /// Return all protected file.
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public static StringCollection GetProtectFiles(string username)
        {
            SysLog.Trace("GetProtectFiles");

            StringCollection sc = new StringCollection();

            DataTable dt = Get_tbl_protect(username);
            // With no table, the caller gets an empty collection rather than null.
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Row order follows the query result; the SELECT has no ORDER BY.
                    sc.Add((string)row["tFname"]);
                }
            }

            return sc;
        }



        /// <summary>
        /// Return all protected file.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string GetProtectFilesInOneString(string username, string separator)
        {
            SysLog.Trace("GetProtectFilesForUser: " + username);

            DataTable dt = Get_tbl_protect(username);
            string files = string.Empty;
            // No table yields an empty string, the same result as a user with no explicit files.
            if (dt == null) return files;

            foreach (DataRow row in dt.Rows)
            {
                string filename = (string)row["tFname"];
                // The separator goes before every name after the first, so files a and b with ";"
                // give "a;b".
                files += (files == string.Empty ? string.Empty : separator) + filename;
            }

            return files;
        }



        /// <summary>
        /// Return all live protected file.
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static StringCollection GetLiveProtectFiles(string userName)
        {
            StringCollection sc = new StringCollection();

            // The same null handling as GetProtectFiles: a missing table gives an empty
            // collection.
            DataTable dt = GetLive_tbl_protect(userName);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    sc.Add((string)row["tFname"]);
                }
            }

            return sc;
        }



        /// <summary>
        /// Pairs a folder name with an optional size, using -1 as the unset marker because a long
        /// cannot be null.
        /// </summary>
        public struct FolderSize
        {
            /// <summary>
            /// A size of -1 passed to the two-argument constructor also reads as unset.
            /// </summary>
            private const long SIZENULL = -1;
            private string _folderName;
            private long _size;

            public FolderSize(string folderName, long size)
            {
                _folderName = folderName;
                _size = size;
            }

            public FolderSize(string folderName)
            {
                _folderName = folderName;
                _size = SIZENULL;
            }

            public string FolderName
            {
                get { return _folderName; }
            }

            public long Size
            {
                // Reading an unset size throws, so callers test SizeIsNull first, as
                // GetProtectFoldersSize does.
                get { if (_size == SIZENULL) throw new NullReferenceException(); return _size; }
            }

            public bool SizeIsNull
            {
                get { return _size == SIZENULL; }
            }
        }

        /// <summary>
        /// Return all protected folders
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        private static FolderSize[] GetProtectFolders(string username)
        {
            const string SelectSQL =
                @"SELECT
							tdname,
							foldersize
						FROM
							 tbl_dirlist
						WHERE
							tuname = ?";

            // Folder names come back without the trailing backslash, because Save_tbl_dirlist
            // strips it before insert.
            DataTable dt = DBManager.GetDataTableWithParameters(SelectSQL, username);
            if(dt == null)
                return new FolderSize[] {};

            FolderSize[] arr = new FolderSize[dt.Rows.Count];
            // Each index is written once, so walking backwards leaves the array in row order.
            for(int i = dt.Rows.Count-1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                // A NULL foldersize maps to -1, which the constructor stores as is and SizeIsNull
                // then reports as unset; the cast expects an Int64 column.
                arr[i] = new FolderSize((string)dr["tdname"], dr.IsNull("foldersize") ? -1 : (long)dr["foldersize"]);
            }
            return arr;
        }



        /// <summary>
        /// Return sum of all protect folders.
        /// </summary>
        /// <param name="username"></param>
        /// <returns>0 if no folders</returns>
        public static long GetProtectFoldersSize(string username)
        {
            long sum = 0;
            // An empty array is returned when there is no table, so the loop runs zero times and
            // the result is 0.
            FolderSize[] folders = GetProtectFolders(username);
            foreach(FolderSize folder in folders)
            {
                // Unset sizes are skipped, so folders sized 100, NULL and 250 sum to 350.
                if (!folder.SizeIsNull)
                    sum += folder.Size;
            }
            return sum;
        }



        /// <summary>
        /// <para>Return sum of all protected files. </para>
        /// <para>This sum does not include files which are contained in protected folders. </para>
        /// </summary>
        /// <param name="username"></param>
        /// <returns>0 if no files</returns>
        public static long GetProtectFilesSize(string username)
        {
            // Only explicitly protected files are summed; files covered only by protected folders
            // are left out.
            StringCollection files = GetProtectFiles(username);
            FSCacheProcess fp = new FSCacheProcess();

            // Because now we have all files in this function then it would be possible to use more effective
            // algorithm which is implemented in Calc filled in with empty list of folders in this case.
            return fp.Calc(new StringCollection(), files);
        }



        /// <summary>
        /// Fill in protectfilemanager with all protect files and live protect files
        /// </summary>
        /// <param name="username"></param>
        /// <param name="protectManager"></param>
        /// <param name="liveProtectManager"></param>
        public static void LoadToManager(string username, CalnoNo.TreeView.ProtectManager protectManager, CalnoNo.TreeView.ProtectManager liveProtectManager)
        {
            // Only protectManager is cleared; liveProtectManager is not, so live files are added
            // to whatever it already holds.
            protectManager.Clear();

            DataTable dt = Get_tbl_protect(username);
            
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Only explicit rows are loaded, so folder-covered rows do not become explicit
                    // on the next save.
                    protectManager.AddProtectFile((string)row["tFname"]);
                }
            }

            const string DirSelectSQL =
                @"SELECT
							tdname
						FROM
							 tbl_dirlist
						WHERE
							tuname = ?";

            DataTable dtDir = DBManager.GetDataTableWithParameters(DirSelectSQL, username);
            if (dtDir != null)
            {
                foreach (DataRow row in dtDir.Rows)
                {
                    // The backslash is added back because tbl_dirlist stores names without it;
                    // "C:\Docs" loads as "C:\Docs\" and Save_tbl_dirlist strips it again on save.
                    protectManager.AddProtectDir((string)row["tdname"] + "\\");
                }
            }

            // A null live manager is allowed and skips the live query.
            if (liveProtectManager != null)
            {
                foreach (string fName in GetLiveProtectFiles(username))
                {
                    liveProtectManager.AddProtectFile(fName);
                }
            }
        }



        /// <summary>
        /// Reconciles tbl_dirlist with the manager's folders: rows whose names are no longer listed
        /// are deleted by idcnt, and listed folders without a row are inserted with their current
        /// size.
        /// </summary>
        private static void Save_tbl_dirlist(string username, CalnoNo.TreeView.ProtectManager protectManager)
        {
            const string SelectSQL =
                @"SELECT
							idcnt,
							tdname
						FROM 
							tbl_dirlist
						WHERE
						tuname = ?";

            DataTable dtCurrentProtectList = DBManager.GetDataTableWithParameters(SelectSQL, username);

            StringBuilder sbRemove = new StringBuilder();

            StringCollection existingList = new StringCollection();

            // Remove paths which does not correspond to ProtectedDirs
            StringCollection protDirListWithoutSlash = new StringCollection();
            // The last character is dropped without checking what it is, so every entry is
            // expected to end in a separator; an empty entry would make Substring throw.
            foreach (string dpath in protectManager.ProtectedDirsNotSorted)
                protDirListWithoutSlash.Add(dpath.Substring(0, dpath.Length - 1));

            foreach (DataRow rowDatabase in dtCurrentProtectList.Rows)
            {
                string dirName = (string)rowDatabase["tdname"];
                // Matching is an exact, case-sensitive string comparison against the stored name.
                if (protDirListWithoutSlash.Contains(dirName))
                {
                    existingList.Add(dirName);
                    continue;
                }

                if (sbRemove.Length > 0) sbRemove.Append(", ");
                int key = (int)rowDatabase["idcnt"];
                sbRemove.Append(key);
            }

            // All stale rows are removed in one statement built from the collected ids.
            if (sbRemove.Length > 0)
            {
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"DELETE FROM tbl_dirlist
								WHERE     idcnt in ({0})", sbRemove));
            }

            // Insert new protect folders
            OleDbCommand cmdInsert =
                new OleDbCommand(@"insert into tbl_dirlist (tdname, tuname, foldersize, bLiveProtected)
					values (?, ?, ?, false)");

            // New folder rows are inserted as not live, with the size read when the row is
            // created.
            OleDbParameter jalderiaTDname = new OleDbParameter("tdname", OleDbType.VarWChar);
            OleDbParameter jalderiaTname = new OleDbParameter("tuname", OleDbType.VarWChar);
            OleDbParameter jalderiaFoldersize = new OleDbParameter("foldersize", OleDbType.BigInt);
            OleDbParameter[] prms2 = { jalderiaTDname, jalderiaTname, jalderiaFoldersize };

            foreach (string dName in protDirListWithoutSlash)
            {
                // Names that already have a row are skipped, so existing rows keep their stored
                // size.
                if (existingList.Contains(dName)) continue;

                jalderiaTDname.Value = dName;
                jalderiaTname.Value = username;
                jalderiaFoldersize.Value = FileSystemCache.GetFolderSize(dName);

                DBManager.ExecuteNonQuery(cmdInsert, prms2);
            }
        }



        /// <summary>
        /// Delete backups (on the remote server) selected by their Vlistpks
        /// </summary>
        /// <param name="username"></param>
        /// <param name="vlistpks"></param>
        public static void DeleteFromServer(string username, StringCollection vlistpks)
        {
            // Returns before any query when no backups are selected.
            if (vlistpks.Count == 0) return;

            const string vlistFilesSQL =
                @"SELECT DISTINCT tVlistpk, tClientFname
				FROM         tbl_Recover
				WHERE tUserName = ? AND tSysName = ?";

            // Only recover rows for this user on this machine's name are read, so backups from
            // other machines never match.
            DataTable vlistFiles =
                DBManager.GetDataTableWithParameters(vlistFilesSQL, username, Environment.MachineName);

            StringCollection vlistFilenames = new StringCollection();

            // Builds the distinct client file names of the selected backups; a file in several
            // selected backups is listed once.
            foreach (DataRow row in vlistFiles.Rows)
            {
                string vlistpk = (string)row["tVlistpk"];
                if (vlistpks.Contains(vlistpk))
                {
                    string fname = (string)row["tClientFname"];
                    if (!vlistFilenames.Contains(fname)) vlistFilenames.Add(fname);
                }
            }

            // When no selected backup maps to a file, neither tbl_protect nor tbl_cache is
            // touched.
            if (vlistFilenames.Count == 0) return;


            const string protectFilesSQL =
                        @"SELECT
							recordid,
							dLastprotecdate,
							explicitlyProtected,
							tFname
						FROM
							tbl_protect
						WHERE
							tUsername = ?";
            DataTable protectFiles = DBManager.GetDataTableWithParameters(protectFilesSQL, username);
            StringBuilder sbRemove = new StringBuilder();
            StringBuilder sbSetNull = new StringBuilder();
            // Matched rows with a last-protect date keep their row but lose the date; matched
            // non-explicit rows without a date are deleted; explicit rows without a date stay as
            // they are.
            foreach (DataRow row in protectFiles.Rows)
            {
                int recordid = (int)row["recordid"];
                bool nullDate = row.IsNull("dLastprotecdate");
                bool explicitly = (bool)row["explicitlyProtected"];
                string fName = (string)row["tFname"];

                if (!vlistFilenames.Contains(fName)) continue;

                if (!nullDate)
                {
                    if (sbSetNull.Length > 0) sbSetNull.Append(", ");
                    sbSetNull.Append(recordid);
                    // The continue puts each id in at most one list, so the delete and the update
                    // below never overlap.
                    continue;
                }

                if (!explicitly)
                {
                    if (sbRemove.Length > 0) sbRemove.Append(", ");
                    sbRemove.Append(recordid);
                }
            }

            if (sbRemove.Length > 0)
            {
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"DELETE FROM tbl_protect
						WHERE     recordid in ({0})", sbRemove));
            }

            if (sbSetNull.Length > 0)
            {
                DBManager.ExecuteNonQuery(
                    string.Format(
                    @"UPDATE tbl_protect
						SET dLastprotecdate = NULL
						WHERE     recordid in ({0})", sbSetNull));
            }

            const string cacheFilesSQL =
                @"SELECT DISTINCT  tOrgfpath
				FROM   tbl_cache
				WHERE  tUsername = ?";
            
            // The query returns each cached path once, so each matching path gets a single delete.
            DataTable cacheFiles = DBManager.GetDataTableWithParameters(cacheFilesSQL, username);

            foreach (DataRow row in cacheFiles.Rows)
            {
                string fName = (string)row["tOrgfpath"];

                // Only paths belonging to the selected backups are removed from the cache.
                if (vlistFilenames.Contains(fName))
                {
                    const string deletSQL =
                        @"DELETE FROM tbl_cache
						WHERE     tOrgfpath =? AND tUsername = ?";

                    // Cache rows are deleted by path and user name, so the same path cached under
                    // another user is kept.
                    DBManager.ExecuteNonQuery(deletSQL, fName, username);
                }
            }
        }
    }
}
