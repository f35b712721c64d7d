/*
 * Stores per-database backup settings and progress for one local user in the tbl_protectMsSqlDb
 * table. Every row is identified by four keys: the user name given to the constructor, the
 * database name, the instance name and whether the instance is named. The Save and Set methods
 * update one column of the matching row. The Load and Get methods read that column back, or the
 * full rows, and rebuild ServerDatabase objects from them. SaveServerDatabaseState is the only
 * method that creates rows, and the single-column updates change nothing until it has done so. The
 * static-looking queries at the end total values over every selected database of the user.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.DB.Repositories
{

    public class MsSqlRepository : ServerRepository
    {
        /// <summary>
        /// Applied as the tUsername filter in every query except the two that handle rows with an
        /// unknown instance type, so one instance never sees another user's rows.
        /// </summary>
        private readonly string _username;

        /// <summary>
        /// Rejects a null or empty user name at construction, so every later query has a non-empty
        /// owner key.
        /// </summary>
        public MsSqlRepository(string username)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            this._username = username;
        }

        /// <summary>
        /// Works as an upsert keyed on user, database, instance and naming flag. It tries an UPDATE
        /// first and stops if that touched at least one row. For example, a database already stored
        /// is updated and the method returns after the first statement. A new database reaches the
        /// INSERT only when it is selected for backup.
        /// </summary>
        public override void SaveServerDatabaseState(ServerDatabase database)
        {
            // try to update first
            if (Db.ExecuteNonQuery(@"UPDATE tbl_protectMsSqlDb 
                    SET selectedForBackup = ?, 
                    retentionPolicyDays = ?, 
                    retentionPolicyEnabled = ?,
                    fullBackupEvery = ?,
                    incBackupEvery = ?,
                    userName = ?, 
                    password = ?, 
                    windowsAuthorizationUsed = ?, 
                    tmpBackupFolderPath = ?,
                    keepLatestBackupLocal = ?
                WHERE 
                    tUsername = ? 
                    AND dbName = ?
                    AND dbInstance = ?
                    AND dbInstanceNamed = ?",
                database.SelectedForBackup,
                database.RetentionPolicyDays,
                database.RetentionPolicyEnabled,
                database.FullBackupEvery,
                database.IncBackupEvery,
                database.User,
                database.Password,
                database.WindowsAuthorizationUsed,
                database.TempBackupFolder,
                database.KeepLatestBackupLocal,
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance
            ) > 0)
                return;

            // we have to insert
            if (database.SelectedForBackup)
            {
                // Only reached when the UPDATE matched no row, so a database that was never
                // selected is not stored at all. selectedForBackup is written as a literal true
                // because this branch runs only when SelectedForBackup is true. The column order
                // here differs from the UPDATE, so the argument order must follow this column
                // list.
                Db.ExecuteNonQuery(@"INSERT INTO tbl_protectMsSqlDb (
                    tUsername,
                    dbInstance,
                    dbInstanceNamed,
                    dbName,
                    selectedForBackup,
                    retentionPolicyDays, 
                    retentionPolicyEnabled,
                    fullBackupEvery, 
                    incBackupEvery, 
                    userName,
                    password,
                    windowsAuthorizationUsed,
                    tmpBackupFolderPath,
                    keepLatestBackupLocal)
                VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                    _username,
                    database.InstanceName,
                    database.ServerUnit.IsNamedInstance,
                    database.DatabaseID,
                    true,
                    database.RetentionPolicyDays,
                    database.RetentionPolicyEnabled,
                    database.FullBackupEvery,
                    database.IncBackupEvery,
                    database.User,
                    database.Password,
                    database.WindowsAuthorizationUsed,
                    database.TempBackupFolder,
                    database.KeepLatestBackupLocal);
            }
        }

        /// <summary>
        /// DateTime.MinValue and DateTime.MaxValue are refused, so a stored date is never MinValue
        /// through this path; GetLastBackupDate relies on MinValue to mean no backup. If no row
        /// matches, the UPDATE changes nothing and raises no error.
        /// </summary>
        public override void SaveLastFullBackupDate(ServerDatabase database, DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                throw new VALSAFENException("Last Backup date cannot be equal to " + date.ToString(CultureInfo.InvariantCulture));

            Db.ExecuteNonQuery("UPDATE tbl_protectMsSqlDb SET lastFullBackup = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                date,
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);
        }

        /// <summary>
        /// Same guard and row matching as the full-backup date, but writes lastIncrementalBackup.
        /// </summary>
        public override void SaveLastIncrementalBackupDate(ServerDatabase database, DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                throw new VALSAFENException("Last Backup date cannot be equal to " + date.ToString(CultureInfo.InvariantCulture));

            Db.ExecuteNonQuery("UPDATE tbl_protectMsSqlDb SET lastIncrementalBackup = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                date,
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);
        }

        /// <summary>
        /// Stores the pending folder for the matching row, and does nothing if that row does not
        /// exist yet.
        /// </summary>
        public override void SavePendingBackupFolder(ServerDatabase database, string pendingBackupFolder)
        {
            // Null and empty input are both normalised to string.Empty, so this method never
            // writes NULL to the column.
            if (string.IsNullOrEmpty(pendingBackupFolder))
            {
                pendingBackupFolder = string.Empty;
            }

            Db.ExecuteNonQuery("UPDATE tbl_protectMsSqlDb SET pendingBackupFolder = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                pendingBackupFolder,
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);
        }
        /// <summary>
        /// Same pattern as SavePendingBackupFolder, writing lastFullBackupFolderName; null is
        /// stored as an empty string.
        /// </summary>
        public override void SaveLastFullBackupFolder(ServerDatabase database, string lastFullBackupFolder)
        {
            if (string.IsNullOrEmpty(lastFullBackupFolder))
            {
                lastFullBackupFolder = string.Empty;
            }

            Db.ExecuteNonQuery("UPDATE tbl_protectMsSqlDb SET lastFullBackupFolderName = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                lastFullBackupFolder,
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);
        }

        /// <summary>
        /// Returns an empty string when the database has no row, so callers cannot tell a missing
        /// row apart from a stored empty folder name.
        /// </summary>
        public override string LoadLastFullBackupFolder(ServerDatabase database)
        {
            DatabaseRow found = Db.ExecuteQueryOne("SELECT lastFullBackupFolderName FROM tbl_protectMsSqlDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);

            if (found == null)
                return string.Empty;

            return found.As<string>("lastFullBackupFolderName");
        }

        /// <summary>
        /// Reads the diff filename written by SetlatestDiffBackupFilename, with an empty string
        /// when no row matches.
        /// </summary>
        public override string GetlatestDiffBackupFilename(ServerDatabase database)
        {
            DatabaseRow found = Db.ExecuteQueryOne("SELECT latestDiffBackupFilename FROM tbl_protectMsSqlDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);

            if (found == null)
                return string.Empty;

            return found.As<string>("latestDiffBackupFilename");
        }

        /// <summary>
        /// Full-backup counterpart of GetlatestDiffBackupFilename, reading
        /// latestFullBackupFilename.
        /// </summary>
        public override string GetlatestFullBackupFilename(ServerDatabase database)
        {
            DatabaseRow found = Db.ExecuteQueryOne("SELECT latestFullBackupFilename FROM tbl_protectMsSqlDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);

            if (found == null)
                return string.Empty;

            return found.As<string>("latestFullBackupFilename");
        }

        /// <summary>
        /// The path is passed through ToStringOrEmpty before the UPDATE; like the other setters, it
        /// has no effect until SaveServerDatabaseState has created the row.
        /// </summary>
        public override void SetlatestDiffBackupFilename(ServerDatabase database, string destinationPath)
        {
            destinationPath = destinationPath.ToStringOrEmpty();
            Db.ExecuteNonQuery(
                   "UPDATE tbl_protectMsSqlDb SET latestDiffBackupFilename = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                   destinationPath,
                   _username,
                   database.DatabaseID,
                   database.InstanceName,
                   database.ServerUnit.IsNamedInstance);
        }

        /// <summary>
        /// Full-backup counterpart of SetlatestDiffBackupFilename.
        /// </summary>
        public override void SetlatestFullBackupFilename(ServerDatabase database, string destinationPath)
        {
            destinationPath = destinationPath.ToStringOrEmpty();
            Db.ExecuteNonQuery(
                   "UPDATE tbl_protectMsSqlDb SET latestFullBackupFilename = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                   destinationPath,
                   _username,
                   database.DatabaseID,
                   database.InstanceName,
                   database.ServerUnit.IsNamedInstance);
        }

        /// <summary>
        /// Rebuilds every stored database of this user, whether selected or not. A null result from
        /// the query gives an empty list rather than null.
        /// </summary>
        public override IEnumerable<ServerDatabase> GetKnownDatabases()
        {
            var dbRows = Db.ExecuteQuery("SELECT * FROM tbl_protectMsSqlDb WHERE tUsername = ?", _username);
            var output = new List<ServerDatabase>();
            if (dbRows == null)
                return output;
            foreach (DatabaseRow row in dbRows)
            {
                string instanceName = row.As<string>("dbInstance");
                string databaseId = row.As<string>("dbName");
                bool instanceNamed = row.As<bool>("dbInstanceNamed");

                // Only dbName is stored, so it is used both as the name and as the id. The
                // remaining constructor arguments are fixed values and are not read from the row.
                var database = new MsSqlDatabase(databaseId, databaseId, 30, 2, null);
                // Each row gets its own ServerUnit built from the stored instance name and flag,
                // so two databases on the same instance do not share one ServerUnit object.
                var serverUnit = new ServerUnit(instanceName, instanceNamed);
                serverUnit.Add(database);

                // The settings copied here are the same columns that SaveServerDatabaseState
                // writes, plus the two last-backup dates.
                database.SelectedForBackup = row.As<bool>("selectedForBackup");
                database.FullBackupDateKnown = row.As<DateTime>("lastFullBackup");
                database.IncrementalBackupDateKnown = row.As<DateTime>("lastIncrementalBackup");
                database.RetentionPolicyDays = row.As<long>("retentionPolicyDays");
                database.RetentionPolicyEnabled = row.As<bool>("retentionPolicyEnabled");
                database.FullBackupEvery = row.As<Int16>("fullBackupEvery");
                database.IncBackupEvery = row.As<Int16>("incBackupEvery");
                database.User = row.As<string>("userName");
                database.Password = row.As<string>("password");
                database.WindowsAuthorizationUsed = row.As<bool>("windowsAuthorizationUsed");
                database.TempBackupFolder = row.As<string>("tmpBackupFolderPath");
                database.KeepLatestBackupLocal = row.As<bool>("keepLatestBackupLocal");

                output.Add(database);
            }

            return output;
        }


        /// <summary>
        /// Removes all rows of this user, so a later GetKnownDatabases returns an empty list until
        /// databases are saved again.
        /// </summary>
        public override void DeleteKnownDatabases()
        {
            Db.ExecuteNonQuery("DELETE FROM tbl_protectMsSqlDb WHERE tUsername = ?", _username);
            
        }

        /// <summary>
        /// Fills in the naming flag for rows of the given instance whose flag is still NULL, across
        /// all users. Rows that already have a flag are left alone, so repeated calls do not
        /// overwrite it.
        /// </summary>
        public override void UpdateUnknownInstanceType(string serverName, string dbName, bool isNamed)
        {
            Db.ExecuteNonQuery("UPDATE tbl_protectMsSqlDb SET dbInstanceNamed = ? WHERE dbInstance = ? AND dbInstanceNamed is null", isNamed, serverName);
        }

        /// <summary>
        /// Counts rows with a NULL naming flag across the whole table and not only for this user.
        /// It tells callers whether UpdateUnknownInstanceType still has work to do.
        /// </summary>
        public override bool HasUnknownInstanceState()
        {
            return Db.ExecuteScalar<int>("select count(*) from tbl_protectMsSqlDb Where dbInstanceNamed is null") > 0;
        }

        /// <summary>
        /// Reads back what SavePendingBackupFolder stored, and returns an empty string when no row
        /// matches.
        /// </summary>
        public override string LoadPendingBackupFolder(ServerDatabase database)
        {
            DatabaseRow found = Db.ExecuteQueryOne("SELECT pendingBackupFolder FROM tbl_protectMsSqlDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                _username,
                database.DatabaseID,
                database.InstanceName,
                database.ServerUnit.IsNamedInstance);

            if (found == null)
                return string.Empty;

            return found.As<string>("pendingBackupFolder");
        }

        /// <summary>
        /// Always returns a database object. If a stored row exists, its settings are applied;
        /// otherwise the new object keeps its constructor defaults.
        /// </summary>
        public override ServerDatabase LoadOrCreateServerDatabase(string databaseId, string databaseName, string instanceName, bool isNamed)
        {
            Guard.AgainstNullOrEmpty(databaseId, "databaseId");
            Guard.AgainstNullOrEmpty(databaseName, "databaseName");
            Guard.AgainstNullOrEmpty(instanceName, "instanceName");

            // Unlike the row loaders, the caller's display name and id are both available here, so
            // they are passed separately.
            var database = new MsSqlDatabase(databaseName, databaseId, 30, 2, null);
            DatabaseRow row = Db.ExecuteQueryOne("SELECT * FROM tbl_protectMsSqlDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?", _username, databaseId, instanceName, isNamed);

            // No row means the database was never saved, so the unsaved object is returned as it
            // is. The lookup uses the caller's isNamed, so a row whose flag is still NULL is not
            // found.
            if (row == null)
                return database;

            database.SelectedForBackup = row.As<bool>("selectedForBackup");
            database.FullBackupDateKnown = row.As<DateTime>("lastFullBackup");
            database.IncrementalBackupDateKnown = row.As<DateTime>("lastIncrementalBackup");
            database.RetentionPolicyDays = row.As<long>("retentionPolicyDays");
            database.RetentionPolicyEnabled = row.As<bool>("retentionPolicyEnabled");
            database.FullBackupEvery = row.As<Int16>("fullBackupEvery");
            database.IncBackupEvery = row.As<Int16>("incBackupEvery");
            database.User = row.As<string>("userName");
            database.Password = row.As<string>("password");
            database.WindowsAuthorizationUsed = row.As<bool>("windowsAuthorizationUsed");
            database.TempBackupFolder = row.As<string>("tmpBackupFolderPath");
            database.KeepLatestBackupLocal = row.As<bool>("keepLatestBackupLocal");

            return database;
        }

        /// <summary>
        /// Works like GetKnownDatabases but restricted to one instance and naming flag and to
        /// selected rows only, so every returned database has SelectedForBackup set to true.
        /// </summary>
        public override IEnumerable<ServerDatabase> LoadSelectedServerDatabases(string instanceName, bool isNamed)
        {
            Guard.AgainstNullOrEmpty(instanceName, "instanceName");

            var dbRows = Db.ExecuteQuery("SELECT * FROM tbl_protectMsSqlDb WHERE tUsername = ? AND dbInstance = ? AND selectedForBackup = ? AND dbInstanceNamed = ?",
                        _username, instanceName, true, isNamed);

            var output = new List<ServerDatabase>();
            if (dbRows == null)
                return output;

            foreach (DatabaseRow row in dbRows)
            {
                string serverInstanceName = row.As<string>("dbInstance");
                string databaseId = row.As<string>("dbName");
                bool instanceNamed = row.As<bool>("dbInstanceNamed");

                var database = new MsSqlDatabase(databaseId, databaseId, 30, 2, null);
                var serverUnit = new ServerUnit(serverInstanceName, instanceNamed);
                serverUnit.Add(database);

                database.SelectedForBackup = row.As<bool>("selectedForBackup");
                database.FullBackupDateKnown = row.As<DateTime>("lastFullBackup");
                database.IncrementalBackupDateKnown = row.As<DateTime>("lastIncrementalBackup");
                database.RetentionPolicyDays = row.As<long>("retentionPolicyDays");
                database.RetentionPolicyEnabled = row.As<bool>("retentionPolicyEnabled");
                database.FullBackupEvery = row.As<Int16>("fullBackupEvery");
                database.IncBackupEvery = row.As<Int16>("incBackupEvery");
                database.User = row.As<string>("userName");
                database.Password = row.As<string>("password");
                database.WindowsAuthorizationUsed = row.As<bool>("windowsAuthorizationUsed");
                database.TempBackupFolder = row.As<string>("tmpBackupFolderPath");
                database.KeepLatestBackupLocal = row.As<bool>("keepLatestBackupLocal");

                output.Add(database);
            }

            return output;
        }

        /// <summary>
        /// Takes fullBackupEvery from one selected row of this user. It returns null when the user
        /// has no selected database, and widens the Int16 column to int.
        /// </summary>
        public int? GetFullBackupInterval()
        {
            int? value = null;
            var row = Db.ExecuteQuery("SELECT fullBackupEvery FROM tbl_protectMsSqlDb WHERE tUsername = ? AND selectedForBackup = ?  LIMIT 1", this._username, true);
            if (row.Any())
            {
                value = row.First().As<Int16>("fullBackupEvery");
            }
            return value;
        }

        /// <summary>
        /// Same as GetFullBackupInterval for incBackupEvery; with LIMIT 1 and no ORDER BY, which
        /// row supplies the value is not fixed by the query.
        /// </summary>
        public int? GetIncrementalBackupInterval()
        {
            int? value = null;
            var row = Db.ExecuteQuery("SELECT incBackupEvery FROM tbl_protectMsSqlDb WHERE tUsername = ? AND selectedForBackup = ?  LIMIT 1", this._username, true);
            if (row.Any())
            {
                value = row.First().As<Int16>("incBackupEvery");
            }
            return value;
        }

        /// <summary>
        /// Takes the latest full-backup date and the latest incremental date over the user's
        /// selected databases, and returns the later of the two.
        /// </summary>
        public DateTime? GetLastBackupDate()
        {
            DateTime? fullBackupDateTicks = null;
            var fuul = Db.ExecuteQuery("SELECT Max(lastFullBackup) as lastFullBackup FROM tbl_protectMsSqlDb WHERE tUsername = ? AND selectedForBackup = ? ", this._username, true);
            if (fuul.Any())
            {
                fullBackupDateTicks = fuul.First().As<DateTime>("lastFullBackup");
            }
            var diff = Db.ExecuteQuery("SELECT Max(lastIncrementalBackup) as lastIncrementalBackup FROM tbl_protectMsSqlDb WHERE tUsername = ? AND selectedForBackup = ? ", this._username, true);
            DateTime? diffBackupDateTicks = null;
            if (diff.Any())
            {
                diffBackupDateTicks = diff.First().As<DateTime>("lastIncrementalBackup");
            }

            // This is a lifted nullable comparison. If either side is null, > is false and the
            // incremental value is chosen. For example, full later than incremental returns the
            // full date; equal dates return the incremental date.
            var maxDate = fullBackupDateTicks > diffBackupDateTicks ? fullBackupDateTicks : diffBackupDateTicks;

            // MinValue stands for "never backed up", because the Save methods refuse it as a real
            // date, so it is turned into null for the caller.
            if (maxDate == DateTime.MinValue)
                return null;
            return maxDate;
        }
    }

}
