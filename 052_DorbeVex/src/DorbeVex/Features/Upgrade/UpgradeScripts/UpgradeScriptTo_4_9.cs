/*
 * Upgrades to version 4.9 in three steps, run in order: rebuild the config schema, encrypt each
 * stored credential password, and convert the XML configuration file from the 4.8 layout to 4.9.
 * The schema step carries Credentials rows into a new layout and empties the task, set, directory
 * and plugin tables. It also creates BackupPlan and adds a BackupPlanId column to Task.
 * UpdateCredentials then works on the rebuilt Credentials table. The config conversion reads and
 * rewrites the same file, and it stops early with a warning when the file is missing or
 * unreadable.
 */
using VALSAFEN.Client.Core.DB;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Common;
using System;
using System.IO;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    /// <summary>
    /// Version 4.9:
    ///   Mobile Backup Updates / Transition to SQLite
    ///   Sync Status (Plan Id)
    /// </summary>
    class UpgradeScriptTo_4_9 : UpgradeScript
    {
        public UpgradeScriptTo_4_9(UpgradeCommandLine commandLine)
            : base(commandLine)
        { }

        protected override Version Version
        {
            get { return new Version(4, 9); }
        }

        protected override void RunImpl()
        {
            MdbConfig.ExecuteNonQuery(GetSqlChangeConfigSchemasScripts());
            // Must follow the schema step. The rebuild copies Password across unchanged, and this
            // step then replaces each copied value with its encrypted form.
            UpdateCredentials();
            UpdateConfigXml();
        }

        private void UpdateConfigXml()
        {
            var configFilePath = Path.Combine(CommonApplicationDataFolder, "AppData.DorbeVex.Config");
            if (!File.Exists(configFilePath))
            {
                Program.Log.Warn(string.Format("Configuration File does not exist at {0}", configFilePath));
                return;
            }

            Program.Log.Debug("Loading 4.8-version config file");
            var configuration = Config4_8.GetConfigFromFile(configFilePath);
            // A null result means the file could not be read as a 4.8 configuration. This is
            // logged, and the file is left as it was.
            if (configuration == null)
            {
                Program.Log.Warn(string.Format("Configuration file at {0} was not a readable 4.8 Configuration file", configFilePath));
                return;
            }

            var newConfiguration = new Config4_9();
            configuration.AssignToNewConfig(newConfiguration);
            // Set after AssignToNewConfig, so it overrides any value the copy brought over.
            newConfiguration.IsFirstLaunch = true;
            // Writes to the path the file was read from, replacing the 4.8 file.
            newConfiguration.SaveToXmlFile(configFilePath);
        }

        private void UpdateCredentials()
        {
            Program.Log.Debug("Upgrading Credentials");
            var credentials = MdbConfig.ExecuteQuery("SELECT Id, Password FROM Credentials");
            foreach (var credential in credentials)
            {
                var id = (int)credential["Id"];
                // Password is NOT NULL in the rebuilt table, so this cast receives text rather
                // than DBNull.
                var value = (string)credential["Password"];
                // The encrypted value fills the first ? and the Id fills the second, so each row
                // is updated by its own key.
                MdbConfig.ExecuteNonQuery("UPDATE Credentials SET Password=? WHERE Id=?", StringEncryption.Encrypt(value, null), id);
            }
            Program.Log.Debug("Credentials Upgrade Finished");
        }

        /// <summary>
        /// Credentials is copied into Credentials__V2, the old table is dropped, and Credentials__V2
        /// is renamed back to Credentials. ExternalStorageType comes from the region: NULL gives
        /// 0, any region gives 7. Existing task, set, directory and plugin rows are deleted, not
        /// migrated.
        /// </summary>
        string[] GetSqlChangeConfigSchemasScripts()
        {
            // Credentials is copied before the DELETEs and the DROP, which keeps its rows.
            // BackupPlan is created only after the rename, so its foreign key names the final
            // Credentials table. Each copied credential starts with IsUsedByBackupPlan set to 0.
            var script = new []
            {
                @"CREATE TABLE Credentials__V2 (
	Id INT PRIMARY KEY,
    Username TEXT NOT NULL,
    Password TEXT NOT NULL,
    Host TEXT NULL,
    Port INTEGER NULL,
    ExternalStorageRegion TEXT NULL,
    ExternalStorageType INT NULL,
    IsUsedByBackupPlan INT NULL
);",
                @"INSERT INTO Credentials__V2
(
    Id,
    Username,
    Password,
    Host,
    Port,
    ExternalStorageRegion,
    ExternalStorageType,
    IsUsedByBackupPlan
)
SELECT  Id,
        Username,
        Password,
        Host,
        Port,
        ExternalStorageRegion,
        CASE WHEN ExternalStorageRegion IS NULL THEN 0 ELSE 7 END AS ExternalStorageType,
        0
FROM Credentials;",
                "DELETE FROM ExclusionSetItem;",
                "DELETE FROM PluginProperty;",
                "DELETE FROM SavedSet;",
                "DELETE FROM StorageDirectories;",
                "DELETE FROM Task;",
                "DELETE FROM TaskItem;",
                "DELETE FROM TaskProtectItem;",
                "DROP TABLE Credentials;",
                "ALTER TABLE Credentials__V2 RENAME TO Credentials;",
                @"CREATE TABLE IF NOT EXISTS BackupPlan (
    Id                              INTEGER PRIMARY KEY AUTOINCREMENT,
    EncryptionPassword              TEXT NULL,
    Host                            TEXT, 
    Port                            INTEGER,
    ExcludedSetProtectedStatusItems INTEGER DEFAULT NULL,
    UseInclusionsAndExclusions      BOOLEAN,
    CredentialsId                   INTEGER,

  FOREIGN KEY(CredentialsId) REFERENCES Credentials(Id)
);
",
                @"ALTER TABLE Task ADD COLUMN BackupPlanId INTEGER NULL;",
            };
            return script;
        }
    }
}
