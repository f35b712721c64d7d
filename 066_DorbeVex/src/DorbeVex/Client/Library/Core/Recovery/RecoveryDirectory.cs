namespace VALSAFEN.Client.Core.Engines.Recovery
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using VALSAFEN.Client.Core.DB;
	using VALSAFEN.Client.Core.Domain;
	using VALSAFEN.Client.Core.Engines.Domain;
	using VALSAFEN.Client.Core.Exceptions;
	using VALSAFEN.Client.Core.Helpers;
	using VALSAFEN.SharedEverywhere;
	using DorbeVex.Client.Library.Core.RecoveryDb;

	/// <summary>
	/// Directory with logic for getting unique files when generate DataUnit tree.
	/// </summary>
	/// <seealso cref="VALSAFEN.Client.Core.Domain.ContainerDataUnit" />
	public class RecoveryDirectory : ContainerDataUnit
	{
		/// <summary>
		/// sql query for loading files.
		/// </summary>
		public const string SqlLoadFiles = @"
SELECT f1.fileName, f1.fileDate, f1.fileSize, f1.vlistpk, f1.deltapk, f2.versionsCount
FROM Files f1, (
                SELECT
                   fileName,
                   MAX(fileDate) as fileDate,
                   COUNT(*) versionsCount
                FROM Files
                WHERE folderId = ?
                {0}
                GROUP BY fileName
                ) f2
WHERE
  f1.folderId = ?
  AND f1.fileDate = f2.fileDate
  AND f1.fileName = f2.fileName
";
		/// <summary>
		/// The SQL folder size
		/// </summary>
		public const string SqlFolderSize = @"
SELECT SUM(fsizeKB) AS totalSizeKB
FROM
(
    SELECT CASE fileSize 
                WHEN 0 THEN 1
                ELSE fileSize
            END AS fsizeKB 
    FROM files f
        INNER JOIN (
            SELECT MAX(filedate) AS lastVersion, fileName, folderId
                FROM files f1
                WHERE 
                    f1.folderid = ?
                    {0}
                GROUP BY folderId, fileName) fAgg 
        ON 
        fAgg.lastVersion = f.fileDate 
        AND f.fileName = fAgg.fileName 
        AND f.folderId = fAgg.folderId
        WHERE 
            f.folderid = ?
            {1})";

		/// <summary>
		/// The SQL sub folders size
		/// </summary>
		public const string SqlSubFoldersSize = @"
SELECT SUM(fsizeKB) AS totalSizeKB
FROM
(
        SELECT CASE fileSize
        WHEN 0 THEN 1
    ELSE fileSize
    END AS fsizeKB
        FROM files f
    INNER JOIN (
        SELECT MAX(filedate) AS lastVersion, fileName, folderId
        FROM files f1
    WHERE
        f1.folderid IN(SELECT fld.folderId FROM Folders fld WHERE sysName = ? {0}) {1}
    GROUP BY folderId, fileName) fAgg
        ON fAgg.lastVersion = f.fileDate AND f.fileName = fAgg.fileName AND f.folderId = fAgg.folderId
        INNER JOIN Folders fld ON fld.folderId = f.folderId AND fld.sysName = ? {0});";

		/// <summary>
		/// The SQL sub files count
		/// </summary>
		public const string SqlSubFilesCount = @"
SELECT count(*) AS totalFilesCount
FROM (
SELECT f1.folderId, f1.fileName 
FROM files f1
INNER JOIN Folders fld ON fld.folderId = f1.folderId
WHERE  fld.sysName = ? {0} {1}
GROUP BY f1.folderId, f1.fileName)";

		/// <summary>
		/// The size
		/// </summary>
		private long size;

		/// <summary>
		/// true if files loaded.
		/// </summary>
		private bool filesLoaded;

		/// <summary>
		/// true if size calculated.
		/// </summary>
		private bool sizeCalculated;

		/// <summary>
		/// The cached nested files count.
		/// </summary>
		private int? runningFilesCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="RecoveryDirectory" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="recoverDb">The recover database.</param>
		public RecoveryDirectory([NotEmpty] string name, RecoveryFilter filter, IDatabase recoverDb = null)
			: base(name)
		{
			// Without an injected database the shared recovery database from DB.Recover() is used.
			this.database = recoverDb ?? DB.Recover();
			// A null filter becomes a default RecoveryFilter, so later SqlParams and SqlQuery
			// calls need no null checks.
			this.filter = filter ?? new RecoveryFilter();
		}

		/// <summary>
		/// The recover database
		/// </summary>
		private readonly IDatabase database;

		/// <summary>
		/// The filter
		/// </summary>
		private readonly RecoveryFilter filter;

		/// <summary>
		/// Get children data units of this element.
		/// </summary>
		/// <param name="onlyContainers">Specify if return only ContainerDataUnit descendants.</param>
		/// <param name="pathFilter">Path filtering expession.</param>
		/// <returns>
		/// Array of children data units.
		/// </returns>
		public override DataUnit[] Children(bool onlyContainers = false, string pathFilter = null)
		{
			// Files are loaded lazily: only when file children are requested and not while check
			// state is being refreshed. Container-only requests never query the database.
			if (!DataUnit.refreshingCheckState && !onlyContainers)
			{
				LoadFiles();
			}

			return base.Children(onlyContainers, pathFilter);
		}

		/// <summary>
		/// Load files for current folder.
		/// </summary>
		private void LoadFiles()
		{
			// Loading runs at most once per instance, because the flag is set at the end whether
			// or not a query ran.
			if (filesLoaded)
			{
				return;
			}

			if (this.ID > 0)
			{
				// Parameter order must follow the placeholders in SqlLoadFiles: folder id for the
				// inner aggregate, then the filter's parameters for the condition at {0}, then
				// folder id again for the outer WHERE.
				var parameters = new List<object>();
				parameters.Add(this.ID);
				parameters.AddRange(this.filter.SqlParams);
				parameters.Add(this.ID);

				string condition = this.GetFileQuery(string.Empty);
				condition = condition.IsNullOrEmpty() ? string.Empty : " AND " + condition;

				var files = this.database.ExecuteReader(
						string.Format(SqlLoadFiles, condition),
						parameters.ToArray());

				// Each row is the newest version of one file name; versionsCount counts every
				// version that passes the filter, not only the newest.
				foreach (var row in files)
				{
					// get last version of file
					DataUnitVersion version = new DataUnitVersion((string)row["vlistpk"], (string)row["deltapk"], Convert.ToDateTime(row["fileDate"]), ((long)row["fileSize"]).KB());

					var fileName = (string)row["fileName"];
					var versionsCount = Convert.ToInt32(row["versionsCount"]);

					var file = new RecoveryFile(fileName, version, this.isChecked, versionsCount);
					try
					{
						this.Add(file);
					}
					catch (NameCollisionException e)
					{
						// On a name collision the file is added under a generated name while
						// keeping the stored name as originalName, so version lookups still use
						// the name in the database.
						SysLog.Warn(e, LogMessages.Library_RecoveryDirectory_LoadFiles_NameCollisionException, this.ID);
						var originalName = (string)row["fileName"];
						var versionsCount2 = Convert.ToInt32(row["versionsCount"]);
						try
						{
							UniqueFileNameCalculator.SetUniqueName(
								originalName,
								c =>
									{
										// Returning false makes the calculator try another
										// candidate name; true stops it.
										try
										{
											file = new RecoveryFile(c, version, this.isChecked, versionsCount2, originalName);
											this.Add(file);
											return true;
										}
										catch (NameCollisionException)
										{
											// We need to try another name
											return false;
										}
									});
						}
						catch (ArgumentException ee)
										{
											// An ArgumentException here means no unique name could
											// be produced; the file is left out and loading goes
											// on.
											SysLog.Warn(ee);
											// Look like cannot create unique name from UniqueFileNameCalculator.
											// For now just skip this file and do not throw exception.
										}
					}
				}
			}

			// Also set when ID is 0 or less, so a folder without a database id never queries.
			this.filesLoaded = true;
		}

		/// <summary>
		/// Gets the size of folder.
		/// </summary>
		/// <value>
		/// The size.
		/// </value>
		/// <exception cref="System.NotSupportedException"></exception>
		public override long Size
		{
			get
			{
				// Computed once and cached until ResetSize. Later version changes arrive through
				// DeltaSize, which is added on every read.
				if (!this.sizeCalculated)
				{
					DataUnit root = RootRoot();

					if (root != null)
					{
						// The root sums the newest versions in every folder with its sysName; any
						// other folder sums its subfolders and then its own files. If RootRoot
						// returns null the size stays 0.
						size += ReferenceEquals(root, this) ? this.GetFilesSizeAt(root) : this.GetFolderSizeAt(root);
					}

					this.sizeCalculated = true;
				}

				return size + this.DeltaSize;
			}

			set
			{
				// The size is derived from the database only and cannot be assigned.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the size of the files.
		/// </summary>
		/// <param name="rootFolder">The root folder.</param>
		/// <returns>Total size of all files inside folder.</returns>
		private long GetFilesSizeAt(DataUnit rootFolder)
		{
			// Order matches SqlSubFoldersSize with {0} empty: sysName for the aggregate, filter
			// parameters for {1}, then sysName for the outer join.
			var parameters = new List<object> { rootFolder.Name };
			parameters.AddRange(this.filter.SqlParams);
			parameters.Add(rootFolder.Name);

			var condition = this.GetFileQuery(string.Empty);
			condition = condition.IsNullOrEmpty() ? string.Empty : " AND " + condition;

			// A fileSize of 0 is summed as 1, so an empty file still adds to the total.
			var row = this.database.ExecuteQueryOne(string.Format(
					SqlSubFoldersSize, string.Empty, condition), parameters.ToArray());

			var value = row["totalSizeKB"];

			// SUM over no rows yields NULL, which is reported as 0.
			if (value != DBNull.Value)
			{
				return Convert.ToInt64(value).KB();
			}

			return 0;
		}

		/// <summary>
		/// Get sql query for file.
		/// </summary>
		/// <param name="joinCondition">Join condition.</param>
		/// <returns>Sql query for file.</returns>
		private string GetFileQuery(string joinCondition)
		{
			return this.filter.SqlQuery(joinCondition).ToStringOrEmpty();
		}

		/// <summary>
		/// Gets the size of the folder.
		/// </summary>
		/// <param name="rootFolder">The root folder.</param>
		/// <returns>Total size of all files in this folder and subfolders.</returns>
		private long GetFolderSizeAt(DataUnit rootFolder)
		{
			// The list is sysName, relative path plus the grid separator, then filter parameters.
			// The sysName and path are appended again because the folder match at {0} appears in
			// both the aggregate and the outer join; the filter at {1} appears once.
			var parameters = new List<object> { rootFolder.Name, this.PathRelative(rootFolder) + Delimiter.GridPath };
			parameters.AddRange(this.filter.SqlParams);

			// Expand parameter list for separately added root folder.
			parameters.AddRange(parameters.Take(2).ToArray());

			string wcondition = GetFileQuery(string.Empty);
			wcondition = wcondition.IsNullOrEmpty() ? string.Empty : $" AND {wcondition}";

			var sql = string.Format(SqlSubFoldersSize, Delimiter.CaseInsensitiveEquals, wcondition);

			var row = this.database.ExecuteQueryOne(sql, parameters.ToArray());

			var value = row["totalSizeKB"];

			long sz = 0;

			if (value != DBNull.Value)
			{
				sz += Convert.ToInt64(value).KB();
			}

			// Id greater than 0 means that folder was added from FolderBrowserDialog.
			if (this.ID > 0)
			{
				// The folder's own files are summed by id in a second query and added to the
				// subfolder total.
				parameters = new List<object>();

				// Append 'root'(this folder) size here.
				parameters.Add(this.ID);
				// Id and filter parameters are bound twice because the inline query carries the
				// filter in both the aggregate ({0}) and the outer WHERE ({1}).
				parameters.AddRange(this.filter.SqlParams);
				parameters.Add(this.ID);
				parameters.AddRange(filter.SqlParams);

				var rcondition = string.Empty;

				rcondition = GetFileQuery("f.");
				rcondition = rcondition.IsNullOrEmpty() ? string.Empty : $" AND {rcondition}";

				wcondition = GetFileQuery("f1.");
				wcondition = wcondition.IsNullOrEmpty() ? string.Empty : $" AND {wcondition}";

				sql = string.Format(
					@"
SELECT SUM(fsizeKB) AS totalSizeKB
FROM
(
    SELECT CASE fileSize
    WHEN 0 THEN 1
    ELSE fileSize
    END AS fsizeKB
    FROM files f
    INNER JOIN (
        SELECT MAX(filedate) AS lastVersion, fileName, folderId
        FROM files f1
    WHERE
        f1.folderid = ? {0}
    GROUP BY folderId, fileName) fAgg
        ON fAgg.lastVersion = f.fileDate AND f.fileName = fAgg.fileName AND f.folderId = fAgg.folderId
        WHERE
            f.folderid = ? {1});",
					wcondition,
					rcondition);

				row = this.database.ExecuteQueryOne(sql, parameters.ToArray());

				value = row["totalSizeKB"];

				if (value != DBNull.Value)
				{
					sz += Convert.ToInt64(value).KB();
				}
			}

			return sz;
		}

		/// <inheritdoc />
		protected override void EnumerateWithChildren(IDataUnitEnumerator enumerator)
		{
			// Before files are loaded only containers are enumerated, so enumeration never
			// triggers a file query.
			foreach (DataUnit child in base.Children(!filesLoaded))
			{
				child.Enumerate(enumerator);
			}
		}

		/// <summary>
		/// Check that data unit exists.
		/// </summary>
		/// <returns>
		/// Return true if data unit exists and false otherwise.
		/// </returns>
		public override bool Exists()
		{
			// Always true: a recovery folder comes from the database and is not checked on disk.
			return true;
		}

		/// <summary>
		/// Gets the files count.
		/// </summary>
		/// <value>
		/// The files count.
		/// </value>
		public override int FilesCountRecursive
		{
			// Counted once per instance; ResetSize does not clear this cached value.
			get
			{
				// Cache it.
				return this.runningFilesCount ?? (this.runningFilesCount = this.GetFilesCount()) ?? 0;
			}
		}

		/// <summary>
		/// Gets the files count recursive.
		/// </summary>
		/// <returns>Number of all files for this folder.</returns>
		private int GetFilesCount()
		{
			// Distinct (folderId, fileName) pairs are counted, so a file with many versions counts
			// once.
			DataUnit rootFolder = this.RootRoot();

			string path = this.PathRelative(rootFolder);

			string sql = @"
SELECT count(*) AS totalFilesCount
FROM (
SELECT f1.folderId, f1.fileName
FROM files f1
INNER JOIN Folders fld ON fld.folderId = f1.folderId
WHERE  fld.sysName = ? {0} {1}
GROUP BY f1.folderId, f1.fileName)";

			var parameters = new List<object> { rootFolder.Name };

			var rcondition = string.Empty;

			// For the root the relative path is empty and every folder with the sysName is
			// counted. Otherwise the path parameters come before the filter parameters, matching
			// the ? order of {0} then {1}.
			if (!path.IsNullOrEmpty())
			{
				parameters.Add($"{path}{Delimiter.GridPath}%");
				parameters.Add(path);

				rcondition = @" AND (fld.folderPath LIKE ? OR fld.folderPath LIKE ?)";
			}

			var wcondition = this.GetFileQuery(string.Empty);

			if (!wcondition.IsNullOrEmpty())
			{
				// Filter parameters are added only when the filter produces a condition, keeping
				// the argument count equal to the placeholders.
				parameters.AddRange(this.filter.SqlParams);
				wcondition = $" AND {wcondition}";
			}

			sql = string.Format(sql, rcondition, wcondition);

			var row = this.database.ExecuteQueryOne(sql, parameters.ToArray());

			var value = row["totalFilesCount"];

			var count = 0;

			if (value != DBNull.Value)
			{
				count = Convert.ToInt32(value);
			}

			return count;
		}

		/// <summary>
		/// Resets the size.
		/// </summary>
		public void ResetSize()
		{
			// The next Size read queries again; DeltaSize is left as it is.
			this.sizeCalculated = false;
			this.size = 0;
		}
	}
}
