/*
 * Reads and writes an account's backup data. From tbl_Recover it gets backup days, total space
 * used, filtered file lists and file versions; in tbl_RecoveryMax it keeps one settings row per
 * account. Each method runs its own queries on the database object obtained in the constructor.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;
using DorbeVex.Common.DB;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
// ReSharper disable RedundantStringFormatCall

namespace DorbeVex.Client.Library.Repositories {
    public class RecoverRepository {
	    public RecoverRepository(Account account)
	    {
		    Guard.AgainstNull(account, nameof(account));

		    this.account = account;
		    this.db = DBManager.DbConfig();
	    }

	    public DateTime[] GetBackupDates()
	    {
		    var rows = db.ExecuteQuery(
			    "SELECT DISTINCT tDateClient FROM tbl_Recover WHERE id_account = ? ORDER BY tDateClient", account.Id);

		    if (rows.Count == 0)
			    return new DateTime[] { };

		    // Rows are sorted by timestamp, so comparing each calendar day with the previous one
		    // is enough to drop repeats. Two backups on the same day at different times give a
		    // single entry.
		    var currentDate = DateTime.MinValue;
		    var dates = new List<DateTime>();

		    foreach (var row in rows)
		    {
			    var time = (DateTime)row["tDateClient"];
			    var justDate = new DateTime(time.Year, time.Month, time.Day);

			    if (justDate == currentDate) continue;

			    dates.Add(justDate);
			    currentDate = justDate;
		    }

		    return dates.ToArray();
	    }

	    public long GetTotalOnlineStorageUsedInBytes()
	    {
			// The sum is filtered by tUserName equal to the login rather than by account id.
			// tSpace is in kilobytes, so a sum of 1500 becomes 1,536,000 bytes.
			var totalStorageUsed = db.ExecuteScalar<long>("SELECT Sum(tSpace) FROM tbl_Recover WHERE tUserName = ?", account.Login);
  
		    // convert to bytes
		    return totalStorageUsed * 1024;
	    }

	    public List<string> GetFilesForSystemFiltered(string systemName, Filter searchFilter, string filterPath)
	    {
		    string query;
		    List<DatabaseRow> rows;

		    // filterPath is used as a LIKE pattern only when a file name is set and the extension
		    // is not ".*". Otherwise only date, size and system limit the result. BackupDateTo is
		    // an inclusive upper bound, and there is no lower date bound.
		    if (!string.IsNullOrEmpty(searchFilter.FileName) && searchFilter.FileExtensions != ".*")
		    {
			    query = @"SELECT DISTINCT tClientFname
	FROM tbl_Recover 
	WHERE id_account = ? 
		AND tDateClient <= ?  
		AND	tClientFname LIKE ? 
		AND	tSpace >= ? 
		AND tSpace <= ? 
		AND	tSysName = ?";

			    rows = db.ExecuteQuery(query, account.Id, searchFilter.BackupDateTo, filterPath,
				    searchFilter.FileSizeInKbFrom, searchFilter.FileSizeInKbTo, systemName);
		    }
		    else
		    {
			    query = @"SELECT DISTINCT tClientFname
	FROM tbl_Recover 
	WHERE id_account = ? 
		AND tDateClient <= ?  
		AND	tSpace >= ? 
		AND tSpace <= ? 
		AND tSysName = ?";

			    rows = db.ExecuteQuery(query, account.Id, searchFilter.BackupDateTo,
				    searchFilter.FileSizeInKbFrom, searchFilter.FileSizeInKbTo, systemName);
		    }

		    return rows.ConvertAll(r => r["tClientFname"].ToString());
	    }

	    public List<DatabaseRow> GetFileVersions(string systemName, string filePath)
	    {
		    // The query has no ORDER BY, so rows come back in no stated order.
		    return db.ExecuteQuery(@"SELECT tSysName, tClientFname, tSpace, nVer, tDateClient, tVlistpk, tDeltapk
				FROM tbl_Recover WHERE
					id_account = ? AND 
					tClientFname = ?  AND
					tSysName = ?", account.Id, filePath, systemName);
	    }

	    public RecoveryMax Load()
	    {
		    var recoveryMax = new RecoveryMax();

		    var row = db.ExecuteQueryOne(@"SELECT tListMax, tDeltaMax, nDeleteMax, dLastRecoveryDate FROM tbl_RecoveryMax WHERE id_account = ?", account.Id);
		    if (row == null)
		    {
			    // there is just nothing to load, return empty object
			    return recoveryMax;
		    }

		    recoveryMax.ListMax = (string)row["tListMax"];
		    recoveryMax.DeltaMax = (string)row["tDeltaMax"];
		    recoveryMax.DeleteMax = (int)row["nDeleteMax"];

		    // A NULL date is read as DateTime.MinValue, which Save turns back into NULL.
		    if (row["dLastRecoveryDate"] is DBNull)
		    {
			    recoveryMax.LastRecoveryDate = DateTime.MinValue;
		    }
		    else
		    {
			    recoveryMax.LastRecoveryDate = (DateTime) row["dLastRecoveryDate"];
		    }

		    return recoveryMax;
	    }

	    public void Save(RecoveryMax recoveryMax)
	    {
		    if (recoveryMax == null)
			    throw new ArgumentNullException(nameof(recoveryMax));

		    SysLog.Info("Saving. {0}", recoveryMax);
            
		    object recoveryDate = recoveryMax.LastRecoveryDate;
		    if (recoveryMax.LastRecoveryDate == DateTime.MinValue)
			    recoveryDate = DBNull.Value;

		    // check if there is a db entry already
		    var rowCount = db.GetRowCount("tbl_RecoveryMax", "id_account", account.Id);
		    // Whether a row already exists for the account decides between INSERT and UPDATE.
		    if (rowCount == 0)
		    {
			    db.ExecuteNonQuery(
				    "INSERT INTO tbl_RecoveryMax (id_account, tListMax, tDeltaMax, nDeleteMax, dLastRecoveryDate) VALUES (?,?,?,?,?)",
				    account.Id, recoveryMax.ListMax, recoveryMax.DeltaMax, recoveryMax.DeleteMax, recoveryDate);
		    }
			else
		    {
			    // Parameters fill the placeholders in order, so account.Id comes last to match the
			    // WHERE clause.
			    db.ExecuteNonQuery("UPDATE tbl_RecoveryMax SET tListMax = ?, tDeltaMax = ?, nDeleteMax = ?, dLastRecoveryDate = ? WHERE id_account = ?",
				    recoveryMax.ListMax, recoveryMax.DeltaMax, recoveryMax.DeleteMax, recoveryDate, account.Id);
		    }
	    }
	    private readonly Account account;
	    private IDatabase db;
	}
}
