/*
 * When the storage database is older than 5.14, adds ExternalLocationId and Statistics_LastUpdated
 * to Backup_Location_Info. It also inserts a KeepTemporaryFilesDays value of 90 for repositories
 * of types 1 to 3 and recreates an empty extended_repo_stats table. The four steps share one
 * command and commit together in one transaction, in the order RunImpl calls them.
 */
using DorbeVex.Common.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_14 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_14(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
        {
        }

        #region implemented abstract members of UpgradeScript

        protected override System.Version Version => new System.Version(5, 14);



        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                using (var connection = StorageDb.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    using (var trans = connection.BeginTransaction())
                    {
                        Program.Log.Debug("Update BackupLocationInfo");
                        updateBackupLocationInfo(command);
                        Program.Log.Debug("................");

                        Program.Log.Debug("Update Backup_Location_Info with repo statistical information columns");
                        updateBackupLocationInfoWithStatisticalInfo(command);
                        Program.Log.Debug("................");

                        Program.Log.Debug("Create Secondary Server Repository parameter Keep Temporary Files Days");
                        createSecondaryRepoParameters(command);
                        Program.Log.Debug("................");

                        Program.Log.Debug("Create extended_repo_stats table");
                        createExtendedRepoStatsTable(command);
                        Program.Log.Debug("................");

                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// DROP and CREATE go in one command text, so any statistics rows already there are
        /// discarded. The UNIQUE column allows at most one row per location.
        /// </summary>
        private void createExtendedRepoStatsTable(System.Data.IDbCommand command)
        {
            command.CommandText = @"
DROP TABLE IF EXISTS extended_repo_stats;
CREATE TABLE extended_repo_stats (
	Backup_Location_Info_Pkey	INTEGER UNIQUE,
	Repository_Statistics_Date	INTEGER
);";
            command.ExecuteNonQuery();
        }

        private void createSecondaryRepoParameters(System.Data.IDbCommand command)
        {
            // Runs one INSERT ... SELECT per type 1, 2 and 3. A location with RepositoryType 2
            // gets the row (its Pkey, 'KeepTemporaryFilesDays', '90'), and locations of other
            // types get nothing. The insert does not look for an existing row with this parameter.
            for (var repositoryType = 1; repositoryType <= 3; repositoryType++)
            {
                command.CommandText = string.Format(
                    "INSERT INTO Repository_Params (Backup_Location_Info_Pkey, Parameter, Value) SELECT Pkey, 'KeepTemporaryFilesDays', '90' FROM Backup_Location_Info WHERE RepositoryType={0}",
                    repositoryType);
                Program.Log.Debug(command.CommandText);
                command.ExecuteNonQuery();
            }
        }

        private void updateBackupLocationInfoWithStatisticalInfo(System.Data.IDbCommand command)
        {
            // The text is set before the check but runs only when the column is missing; existing
            // rows then start at 0.
            command.CommandText =
                "ALTER TABLE Backup_Location_Info ADD COLUMN Statistics_LastUpdated INTEGER DEFAULT 0";
            if (!StorageDb.ColumnExists("Backup_Location_Info", "Statistics_LastUpdated"))
            {
                Program.Log.Debug(command.CommandText);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Existing rows get -1. When the column is already there, the else branch only logs.
        /// </summary>
        private void updateBackupLocationInfo(System.Data.IDbCommand command)
        {
            if (!StorageDb.ColumnExists("Backup_Location_Info", "ExternalLocationId"))
            {
                Program.Log.Debug("Adding column ExternalLocationId to Backup_Location_Info");
                command.CommandText =
                    "ALTER TABLE Backup_Location_Info ADD COLUMN ExternalLocationId INTEGER DEFAULT -1";
                StorageDb.ExecuteNonQuery(command);
            }
            else
            {
                Program.Log.Debug("Column ExternalLocationId already exists");
            }
        }

        #endregion
    }
}
