/*
 * Keeps a user's protection lists in two tables: tbl_protect holds files with explicit, live and
 * filter flags, and tbl_dirlist holds folders with a stored size. Each Add or Remove call loads
 * the stored state into two ProtectManager instances through LoadToManager, changes one of them
 * and writes both back through SaveProtectLists. Saving diffs the managers against the stored rows
 * instead of rewriting the tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DorbeVex.Client.Library.Backup;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;
using DorbeVex.Common.DB;

namespace DorbeVex.Client.Library.Repositories
{
	public static class ProtectRepository
	{
		#region Converters
		/// <summary>
		/// These row-to-string converters are used with List.ConvertAll: filename_conv and
		/// fname_conv read tFname, and dname_conv reads tdname.
		/// </summary>
		private static readonly Converter<DatabaseRow, string> filename_conv = (r => r["tFname"].ToString());
		private static readonly Converter<DatabaseRow, string> dname_conv = (r => r["tdname"].ToString());
		private static readonly Converter<DatabaseRow, string> fname_conv = (r => r["tFname"].ToString());
		#endregion

		public static void AddToProtectLists(string username, List<string> fileNames, List<string> dirNames)
		{
			// Empty input returns before any database access, so nothing is loaded or saved.
			if (fileNames.Count == 0 && dirNames.Count == 0)
				return;

			ProtectManager protectManager = new ProtectManager();
			ProtectManager liveProtectManager = new ProtectManager();
			// Loading must come first because saving diffs against the managers: for example,
			// Save_tbl_dirlist deletes any stored folder that protectManager does not hold.
			LoadToManager(username, protectManager, liveProtectManager);
			protectManager.DataProvider = new FSDataProvider();
			foreach (string file in fileNames)
				protectManager.AddProtectFile(file, false);

			foreach (string dir in dirNames)
				protectManager.AddProtectDir(dir);

			SaveProtectLists(username, protectManager, liveProtectManager);
		}

		public static void AddToLiveProtectLists(string username, List<string> fileNames, List<string> dirNames)
		{
			if (fileNames.Count == 0 && dirNames.Count == 0)
				return;

			ProtectManager protectManager = new ProtectManager();
			ProtectManager liveProtectManager = new ProtectManager();
			LoadToManager(username, protectManager, liveProtectManager);
			protectManager.DataProvider = new FSDataProvider();
			foreach (string file in fileNames)
				liveProtectManager.AddProtectFile(file, false);

			foreach (string dir in dirNames)
				liveProtectManager.AddProtectDir(dir);

			SaveProtectLists(username, protectManager, liveProtectManager);
		}

		public static void RemoveFromProtectLists(string username, List<string> fileNames, List<string> dirNames)
		{
			if (fileNames.Count == 0 && dirNames.Count == 0)
				return;

			ProtectManager protectManager = new ProtectManager();
			ProtectManager liveProtectManager = new ProtectManager();
			LoadToManager(username, protectManager, liveProtectManager);
			protectManager.DataProvider = new FSDataProvider();

			foreach (string file in fileNames)
				protectManager.RemoveProtectFile(file);

			foreach (string dir in dirNames)
				protectManager.RemoveProtectDir(dir);

			SaveProtectLists(username, protectManager, liveProtectManager);
		}

		public static void RemoveFromLiveProtectLists(string username, List<string> fileNames, List<string> dirNames)
		{
			if (fileNames.Count == 0 && dirNames.Count == 0)
				return;

			ProtectManager protectManager = new ProtectManager();
			ProtectManager liveProtectManager = new ProtectManager();
			LoadToManager(username, protectManager, liveProtectManager);
			protectManager.DataProvider = new FSDataProvider();

			// Files dropped here end up with bLiveProtected false, because saving first resets
			// that flag on all of the user's rows.
			foreach (string file in fileNames)
				liveProtectManager.RemoveProtectFile(file);

			foreach (string dir in dirNames)
				liveProtectManager.RemoveProtectDir(dir);

			SaveProtectLists(username, protectManager, liveProtectManager);
		}

		public static void SaveProtectLists(string login, ProtectManager protectManager, ProtectManager liveProtectManager = null)
		{
			// File rows are merged first, then folders, then live flags, so the live step reads
			// recordids after this call's deletes and inserts. A null liveProtectManager leaves
			// live flags untouched.
			Save_tbl_protect(login, protectManager);
			Save_tbl_dirlist(login, protectManager);
			Save_tbl_protect_LiveProtect(login, liveProtectManager);
		}

		public static List<string> GetProtectFiles(string username)
		{
			return Get_tbl_protect(username).ConvertAll(filename_conv);
		}

		public static List<string> GetLiveProtectFiles(string userName)
		{
			return GetLive_tbl_protect(userName).ConvertAll(fname_conv);
		}

		public static FolderSize[] GetProtectFolderSizes(string username)
		{
			List<DatabaseRow> dirs = DBManager.DbConfig().ExecuteQuery(
@"SELECT
							tdname,
							foldersize
						FROM
							 tbl_dirlist
						WHERE
							tuname = ?",
						username);

			if (dirs == null)
				return new FolderSize[0];

			FolderSize[] result = new FolderSize[dirs.Count];
			for (int i = 0; i < dirs.Count; i++)
			{
				DatabaseRow row = dirs[i];
				string dir = (string)row["tdname"];
				// The name is normalized to exactly one trailing separator: D:\Docs and D:\Docs\\
				// both become D:\Docs\.
				dir = dir.TrimEnd(Path.DirectorySeparatorChar);
				dir += Path.DirectorySeparatorChar;
				// A NULL foldersize gives a FolderSize with no size, which GetProtectFoldersSize
				// skips. Otherwise the decimal column is cast to long, dropping any fraction.
				if (row.IsNull("foldersize"))
					result[i] = new FolderSize(dir);
				else
					result[i] = new FolderSize(dir, (long)(decimal)row["foldersize"]);
			}

			return result;
		}

		public static List<string> GetProtectFolders(string username)
		{
			// Names are returned as stored, without the trailing separator that
			// GetProtectFolderSizes and LoadToManager add.
			List<DatabaseRow> dirs = DBManager.DbConfig().ExecuteQuery("SELECT tdname FROM tbl_dirlist WHERE tuname = ?", username);

			return dirs.ConvertAll(dname_conv);
		}

		public static long GetProtectFoldersSize(string username)
		{
			// The total sums the stored foldersize values rather than sizes measured now, and a
			// folder with a NULL size adds nothing.
			long size = 0;

			FolderSize[] fss = GetProtectFolderSizes(username);
			foreach (FolderSize fs in fss)
				if (!fs.SizeIsNull)
					size += fs.Size;

			return size;
		}

		public static long GetProtectFilesSize(string username)
		{
			List<string> protectedFiles = GetProtectFiles(username);
			FSCacheProcess cache = new FSCacheProcess();

			// Unlike the folder total, this size is computed by FSCacheProcess.Calc, with an empty
			// first list and the protected file names as the second argument.
			return cache.Calc(new List<string>(), protectedFiles);
		}

		public static void LoadToManager(string username, ProtectManager protectManager, ProtectManager liveProtectManager)
		{
			// Only protectManager is cleared. liveProtectManager keeps whatever it already holds
			// and has the live files added to it; the Add and Remove methods here pass a freshly
			// created one.
			protectManager.Clear();
			List<DatabaseRow> rows = Get_tbl_protect(username);
			if (rows != null)
			{
				foreach (DatabaseRow row in rows)
					protectManager.AddProtectFile((string)row["tFname"], (bool)row["bFilterProtected"]);
			}

			rows = DBManager.DbConfig().ExecuteQuery(
			@"SELECT
							tdname
						FROM
							 tbl_dirlist
						WHERE
							tuname = ?",
						username);
			if (rows != null)
			{
				foreach (DatabaseRow row in rows)
					protectManager.AddProtectDir((string)row["tdname"] + "\\");
			}

			if (liveProtectManager != null)
			{
				// Live files are added with the filter flag false, and their stored
				// bFilterProtected is not read.
				foreach (string fileName in GetLiveProtectFiles(username))
					liveProtectManager.AddProtectFile(fileName, false);
			}
		}

		private static void Save_tbl_protect(string username, ProtectManager protectManager)
		{
			List<DatabaseRow> rows = DBManager.DbConfig().ExecuteQuery(
				@"SELECT
							recordid,
							dLastprotecdate,
							explicitlyProtected,
							tFname,
							bFilterProtected
						FROM
							tbl_protect
						WHERE
							tUsername = ?",
							username);
			// MergeManager compares all of the user's rows, not only the explicitly protected
			// ones, with protectManager and yields the remove, update and add sets.
			MergeManager mergeManager = new MergeManager(rows, protectManager);
			mergeManager.Merge();
			// DELETE
			List<int> idList = mergeManager.ItemsToRemove.Select(protectedItem => protectedItem.ID).ToList();
			// Deletes go out in batches of up to 1000 ids before any update or insert runs.
			ExecuteSqlWithRange("DELETE FROM tbl_protect WHERE recordid in ({0})", idList);

			IDatabase db_protect = DBManager.DbProtect();
			using (IDbConnection conn_protect = db_protect.GetNewConnection())
			{
				conn_protect.Open();
				// One command is reused: its text is replaced between the update and insert
				// phases, and each call supplies that phase's values in placeholder order.
				IDbCommand cmd = conn_protect.CreateCommand();
				// UPDATE
				cmd.CommandText = "UPDATE tbl_protect SET explicitlyProtected = ?, bFilterProtected = ? WHERE recordid =?";
				foreach (ProtectedItem item in mergeManager.ItemsToUpdate)
				{
					db_protect.ExecuteNonQuery(cmd, item.ExplicitlyProtected, item.Scanned, item.ID);
				}

				// INSERT
				cmd.CommandText = "INSERT INTO tbl_protect (tFname, tUsername, explicitlyProtected, dModDate, filesize, bLiveProtected, bFilterProtected) VALUES (?,?,?,?,?,?,?)";
				foreach (ProtectedItem item in mergeManager.ItemsToAdd)
				{
					// Names longer than 255 characters are logged and skipped, so they never get a
					// row.
					if (item.FileName.Length > 255)
					{
						SysLog.Info("File [{0}] was not protected.", item.FileName);
						continue;
					}
					// New rows are marked explicitly protected and not live, with the modification
					// date and size read from FileSystemCache at save time.
					db_protect.ExecuteNonQuery(cmd, item.FileName, username, true, FileSystemCache.GetFileModificationDate(item.FileName),
								FileSystemCache.GetFileSize(item.FileName, true), false, item.Scanned);
				}
			}
		}

		static void Save_tbl_dirlist(string username, ProtectManager protectManager)
		{
			// Keys are stored folder names that stay protected, normalized by SeppAdd and compared
			// ignoring case. The values are unused.
			Dictionary<string, string> updateDirs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			List<int> deleteDirsIDs = new List<int>();

			List<DatabaseRow> toUpdate = DBManager.DbConfig().ExecuteQuery("SELECT idcnt, tdname FROM tbl_dirlist WHERE tuname = ?", username);
			foreach (DatabaseRow row in toUpdate)
			{
				string dirname = ProtectManager.SeppAdd((string)row["tdname"]);
				// A stored folder that protectManager no longer treats as explicitly protected is
				// queued for deletion by its idcnt.
				if (protectManager.IsExplicitlyProtectedDir(dirname))
				{
					updateDirs.Add(dirname, null);
				}
				else
				{
					deleteDirsIDs.Add((int)row["idcnt"]);
				}
			}

			ExecuteSqlWithRange("DELETE FROM tbl_dirlist WHERE idcnt IN ({0})", deleteDirsIDs);


			// Only folders missing from updateDirs are inserted, each with its current size. Rows
			// that are already stored keep their old foldersize.
			foreach (string dirname in protectManager.ProtectedDirs)
			{
				const string query_add_dir = "INSERT INTO tbl_dirlist (tdname, tuname, foldersize, bLiveProtected) VALUES (?, ?, ?, ?)";
				if (!updateDirs.ContainsKey(dirname))
					DBManager.DbConfig().ExecuteNonQuery(query_add_dir, dirname, username, FileSystemCache.GetFolderSize(dirname), false);
			}
		}

		static void Save_tbl_protect_LiveProtect(string username, ProtectManager liveProtectManager)
		{
			if (liveProtectManager == null)
				return;

			IDatabase db_protect = DBManager.DbProtect();
			// All of the user's rows lose the live flag first, so after this method only files in
			// liveProtectManager are live.
			db_protect.ExecuteNonQuery("UPDATE tbl_protect SET bLiveProtected = ? WHERE tUsername = ?", false, username);
			List<DatabaseRow> rows = db_protect.ExecuteQuery("SELECT recordid, tFname FROM tbl_protect WHERE tUsername = ?", username, false);
			Dictionary<string, DatabaseRow> dictionary = new Dictionary<string, DatabaseRow>(StringComparer.OrdinalIgnoreCase);
			foreach (DatabaseRow row in rows)
			{
				dictionary.Add((string)row["tFname"], row);
			}

			DatabaseRow tmp_row;
			List<int> idList = new List<int>();
			foreach (string fileName in liveProtectManager.ProtectedFiles)
			{
				// Files without a row are inserted as explicitly protected and live. Files that
				// already have a row have their id collected for the batched update below.
				if (!dictionary.TryGetValue(fileName, out tmp_row))
				{
					db_protect.ExecuteNonQuery("INSERT INTO tbl_protect (tFname, tUsername, explicitlyProtected, filesize, bLiveProtected) VALUES (?,?,?,?,?)",
												fileName, username, true, FileSystemCache.GetFileSize(fileName, true), true);
				}
				else
				{
					idList.Add((int)tmp_row["recordid"]);
				}
			}
			ExecuteSqlWithRange("UPDATE tbl_protect SET explicitlyProtected = true, bLiveProtected = true WHERE recordid in ({0})", idList);
		}

		#region Auxiliary methods
		/// <summary>
		/// Joins the ids into comma lists of at most 1000 and runs sql once per list through
		/// DbConfig, filling its {0} placeholder. For example, 2500 ids give three statements with
		/// 1000, 1000 and 500 ids, and an empty list runs nothing.
		/// </summary>
		static void ExecuteSqlWithRange(string sql, List<int> idList)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i < idList.Count + 1; i++)
			{
				sb.AppendFormat("{0},", idList[i - 1]);
				if (i % 1000 == 0)
				{
					DBManager.DbConfig().ExecuteNonQuery(string.Format(sql, sb.ToString().TrimEnd(',')));
					sb = new StringBuilder();
				}
			}
			if (sb.Length > 0)
			{
				DBManager.DbConfig().ExecuteNonQuery(string.Format(sql, sb.ToString().TrimEnd(',')));
			}
		}

		static List<DatabaseRow> Get_tbl_protect(string username)
		{
			return DBManager.DbProtect().ExecuteQuery(
				@"SELECT
							tFname, bFilterProtected
						FROM
							tbl_protect
						WHERE
							tUsername = ? AND
							explicitlyProtected = ?",
						username, true);
		}

		private static List<DatabaseRow> GetLive_tbl_protect(string userName)
		{
			return DBManager.DbProtect().ExecuteQuery(
				@"SELECT
							tFname
						FROM
							tbl_protect
						WHERE
							tUsername = ? AND
							bLiveProtected = true",
						userName);
		}
		#endregion
	}
}
