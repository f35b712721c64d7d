/*
 * When the storage database is older than 5.15, adds ReloadSettings to Backup_Location_Info and
 * RepoLocationsFilter to Backup_Set_Instance, each defaulting to 0 and each only if missing. Both
 * run on one open connection but in two transactions. The first commits before the second begins,
 * so a failure in the second leaves the first column in place.
 */
using System.Data;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_15 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_15(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
        {
        }

        #region implemented abstract members of UpgradeScript

        protected override System.Version Version => new System.Version(5, 15);

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                using (var connection = StorageDb.NewConnection())
                {
                    connection.Open();
                    // Order matters only for what survives a failure: this transaction commits
                    // before updateBackupSet starts its own.
                    updateBackupLocationInfo(connection);
                    updateBackupSet(connection);
                }
            }
        }

        private void updateBackupSet(IDbConnection connection)
        {
            using (var command = connection.CreateCommand())
            using (var trans = connection.BeginTransaction())
            {
                updateBackupSetInstance(command);
                trans.Commit();
            }
        }

        private void updateBackupLocationInfo(IDbConnection connection)
        {
            using (var command = connection.CreateCommand())
            using (var trans = connection.BeginTransaction())
            {
                Program.Log.Debug("Update BackupLocationInfo");
                // Resolves to the IDbCommand overload below, not back to this method.
                updateBackupLocationInfo(command); 
                Program.Log.Debug("................");
                trans.Commit();
            }
        }

        private void updateBackupSetInstance(IDbCommand command)
        {
            // When the column already exists, nothing is altered and only a log line is written.
            var repoLocationsFilterExists = StorageDb.ColumnExists("Backup_Set_Instance", "RepoLocationsFilter");
            if (!repoLocationsFilterExists)
            {
                command.CommandText = "ALTER TABLE Backup_Set_Instance ADD COLUMN RepoLocationsFilter INTEGER DEFAULT 0";
                Program.Log.Debug(string.Format("Adding column RepoLocationsFilter to Backup_Set_Instance: {0}", command.CommandText));
                StorageDb.ExecuteNonQuery(command);
                Program.Log.Debug("................");
            }
            else
            {
                Program.Log.Debug("Column RepoLocationsFilter already exists in the Backup_Set_Instance table.");
            }
        }

        private void updateBackupLocationInfo(IDbCommand command)
        {
            // The text is set first but runs only if the check finds no ReloadSettings column.
            command.CommandText = "ALTER TABLE Backup_Location_Info ADD COLUMN ReloadSettings INTEGER DEFAULT 0";
            var reloadSettingsExists = StorageDb.ColumnExists("Backup_Location_Info", "ReloadSettings");
            if (!reloadSettingsExists)
            {
                Program.Log.Debug("Adding column ReloadSettings to Backup_Location_Info");
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
