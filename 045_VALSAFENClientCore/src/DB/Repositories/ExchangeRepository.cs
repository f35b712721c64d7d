using System;
using System.Collections.Generic;
using System.Globalization;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    /// <summary>
    /// Stores the per-user Exchange databases known for backup in tbl_protectExchangeDb; every row
    /// is keyed by the user name passed to the constructor. The databases it makes ask the
    /// Exchange server, through the given Windows credentials, for their actual backup dates.
    /// </summary>
    public class ExchangeRepository : ServerRepository
    {
        private readonly string _username;
        private readonly WindowsCredentials _credentials;
        private IExchangeDatabaseHelper _databaseHelper;

        public ExchangeRepository(string username, WindowsCredentials credentials)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            _username = username;
            _credentials = credentials;
        }

        /// <summary>
        /// The Exchange server's answers for this user's databases, made on first use.
        /// </summary>
        public IExchangeDatabaseHelper DatabaseHelper => _databaseHelper ?? (_databaseHelper = new ExchangeDatabaseHelper(_credentials));

        /// <summary>
        /// The last Exchange backup of the login as recorded in tbl_lastBackupDates, or null when none
        /// was recorded.
        /// </summary>
        public static DateTime? GetLastBackupDate(string login)
        {
            var date = new LastBackupDateRepository().GetLastBackupDate(login, DorbeVex.ObraLio.Contracts.BackupType.Exchange);
            return date == default(DateTime) ? (DateTime?)null : date;
        }

        public override void DeleteKnownDatabases()
        {
            Db.ExecuteNonQuery("DELETE FROM tbl_protectExchangeDb WHERE tUsername = ?", _username);
        }

        public override ServerDatabase LoadOrCreateServerDatabase(string databaseId, string databaseName, string instanceName, bool isNamed)
        {
            Guard.AgainstNullOrEmpty(databaseId, "databaseId");
            Guard.AgainstNullOrEmpty(databaseName, "databaseName");
            Guard.AgainstNullOrEmpty(instanceName, "instanceName");

            var database = new ExchangeDatabase(databaseName, databaseId, DatabaseHelper);
            DatabaseRow row = Db.ExecuteQueryOne("SELECT * FROM tbl_protectExchangeDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?", _username, databaseId, instanceName, isNamed);
            if (row != null)
            {
                Read(row, database);
            }

            return database;
        }

        public override IEnumerable<ServerDatabase> LoadSelectedServerDatabases(string instanceName, bool isNamed)
        {
            var output = new List<ServerDatabase>();
            foreach (DatabaseRow row in Db.ExecuteQuery("SELECT * FROM tbl_protectExchangeDb WHERE tUsername = ? AND dbInstance = ? AND dbInstanceNamed = ? AND selectedForBackup = 1", _username, instanceName, isNamed))
            {
                output.Add(NewDatabase(row));
            }

            return output;
        }

        public override IEnumerable<ServerDatabase> GetKnownDatabases()
        {
            var output = new List<ServerDatabase>();
            foreach (DatabaseRow row in Db.ExecuteQuery("SELECT * FROM tbl_protectExchangeDb WHERE tUsername = ?", _username))
            {
                var database = NewDatabase(row);
                new ServerUnit(row.As<string>("dbInstance"), row.As<bool>("dbInstanceNamed")).Add(database);
                output.Add(database);
            }

            return output;
        }

        public override void SaveServerDatabaseState(ServerDatabase database)
        {
            if (Db.ExecuteNonQuery(@"UPDATE tbl_protectExchangeDb
                    SET selectedForBackup = ?,
                    retentionPolicyDays = ?,
                    retentionPolicyEnabled = ?,
                    fullBackupEvery = ?,
                    incBackupEvery = ?,
                    tmpBackupFolderPath = ?,
                    keepLatestBackupLocal = ?
                WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                database.SelectedForBackup, database.RetentionPolicyDays, database.RetentionPolicyEnabled,
                database.FullBackupEvery, database.IncBackupEvery, database.TempBackupFolder, database.KeepLatestBackupLocal,
                _username, database.DatabaseID, database.InstanceName, database.ServerUnit.IsNamedInstance) > 0)
                return;

            if (database.SelectedForBackup)
            {
                Db.ExecuteNonQuery(@"INSERT INTO tbl_protectExchangeDb (tUsername, dbInstance, dbInstanceNamed, dbName, selectedForBackup,
                    retentionPolicyDays, retentionPolicyEnabled, fullBackupEvery, incBackupEvery, tmpBackupFolderPath, keepLatestBackupLocal)
                VALUES (?,?,?,?,?,?,?,?,?,?,?)",
                    _username, database.InstanceName, database.ServerUnit.IsNamedInstance, database.DatabaseID, true,
                    database.RetentionPolicyDays, database.RetentionPolicyEnabled, database.FullBackupEvery, database.IncBackupEvery,
                    database.TempBackupFolder, database.KeepLatestBackupLocal);
            }
        }

        public override void SaveLastFullBackupDate(ServerDatabase database, DateTime date)
        {
            CheckBackupDate(date);
            Update(database, "lastFullBackup", date);
        }

        public override void SaveLastIncrementalBackupDate(ServerDatabase database, DateTime date)
        {
            CheckBackupDate(date);
            Update(database, "lastIncrementalBackup", date);
        }

        public override void SavePendingBackupFolder(ServerDatabase database, string pendingBackupFolder)
        {
            Update(database, "pendingBackupFolder", pendingBackupFolder ?? string.Empty);
        }

        public override void SaveLastFullBackupFolder(ServerDatabase database, string lastFullBackupFolder)
        {
            Update(database, "lastFullBackupFolderName", lastFullBackupFolder ?? string.Empty);
        }

        public override string LoadPendingBackupFolder(ServerDatabase database) => Load(database, "pendingBackupFolder");

        public override string LoadLastFullBackupFolder(ServerDatabase database) => Load(database, "lastFullBackupFolderName");

        public override string GetlatestDiffBackupFilename(ServerDatabase database) => Load(database, "latestDiffBackupFilename");

        public override string GetlatestFullBackupFilename(ServerDatabase database) => Load(database, "latestFullBackupFilename");

        public override void SetlatestDiffBackupFilename(ServerDatabase database, string destinationPath)
        {
            Update(database, "latestDiffBackupFilename", destinationPath ?? string.Empty);
        }

        public override void SetlatestFullBackupFilename(ServerDatabase database, string destinationPath)
        {
            Update(database, "latestFullBackupFilename", destinationPath ?? string.Empty);
        }

        public override void UpdateUnknownInstanceType(string serverName, string dbName, bool isNamed)
        {
            Db.ExecuteNonQuery("UPDATE tbl_protectExchangeDb SET dbInstanceNamed = ? WHERE tUsername = ? AND dbInstance = ? AND dbInstanceNamed IS NULL", isNamed, _username, serverName);
        }

        public override bool HasUnknownInstanceState()
        {
            return Db.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_protectExchangeDb WHERE tUsername = ? AND dbInstanceNamed IS NULL", _username) > 0;
        }

        private static void CheckBackupDate(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                throw new VALSAFENException("Last Backup date cannot be equal to " + date.ToString(CultureInfo.InvariantCulture));
        }

        // The column names below are this class's own constants; only values go in as parameters.
        private void Update(ServerDatabase database, string column, object value)
        {
            Db.ExecuteNonQuery("UPDATE tbl_protectExchangeDb SET " + column + " = ? WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                value, _username, database.DatabaseID, database.InstanceName, database.ServerUnit.IsNamedInstance);
        }

        private string Load(ServerDatabase database, string column)
        {
            DatabaseRow found = Db.ExecuteQueryOne("SELECT " + column + " FROM tbl_protectExchangeDb WHERE tUsername = ? AND dbName = ? AND dbInstance = ? AND dbInstanceNamed = ?",
                _username, database.DatabaseID, database.InstanceName, database.ServerUnit.IsNamedInstance);
            return found == null ? string.Empty : found.As<string>(column);
        }

        private ExchangeDatabase NewDatabase(DatabaseRow row)
        {
            string databaseId = row.As<string>("dbName");
            var database = new ExchangeDatabase(databaseId, databaseId, DatabaseHelper);
            Read(row, database);
            return database;
        }

        private static void Read(DatabaseRow row, ServerDatabase database)
        {
            database.SelectedForBackup = row.As<bool>("selectedForBackup");
            database.FullBackupDateKnown = row.As<DateTime>("lastFullBackup");
            database.IncrementalBackupDateKnown = row.As<DateTime>("lastIncrementalBackup");
            database.RetentionPolicyDays = row.As<long>("retentionPolicyDays");
            database.RetentionPolicyEnabled = row.As<bool>("retentionPolicyEnabled");
            database.FullBackupEvery = row.As<short>("fullBackupEvery");
            database.IncBackupEvery = row.As<short>("incBackupEvery");
            database.TempBackupFolder = row.As<string>("tmpBackupFolderPath");
            database.KeepLatestBackupLocal = row.As<bool>("keepLatestBackupLocal");
        }
    }
}
