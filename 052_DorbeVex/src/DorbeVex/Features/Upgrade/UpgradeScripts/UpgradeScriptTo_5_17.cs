/*
 * When the storage database is older than 5.17, first blanks FolderRecovery in the Settings table
 * inside one transaction. After that connection is closed, it loads the UserSettings of each
 * backup set named in backup_set_instance and clears folder paths that look temporary. A set's
 * settings are saved only when at least one folder was cleared.
 */
using System.Data;
using System.Linq;
using VALSAFEN.Client.Core.DB;
using DorbeVex.Features.Upgrade.Settings;
using UserSettings = DorbeVex.Features.Upgrade.Settings.UserSettings;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_17 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_17(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
        { }

        protected override System.Version Version => new System.Version(5, 17);

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                using (var connection = StorageDb.NewConnection())
                {
                    connection.Open();
                    // Calls the overload that takes a connection. The parameterless overload on
                    // the next statement runs after this using block has disposed the connection.
                    updateUserSettings(connection); 
                }
                updateUserSettings();
            }
        }

        private void updateUserSettings()
        {
            // Only Name is used, as the key passed to UserSettings.Load and Save.
            var setNames = StorageDb.ExecuteQuery(@"SELECT Uuid, Name FROM backup_set_instance");

            // Set before any Load call in the loop below.
            UserSettings.CommonApplicationDataFolder = CommonApplicationDataFolder;
            foreach (var row in setNames)
            {
                var settingsName = row["Name"].ToString();
                var userSettings = UserSettings.Load(settingsName);

                var settingsChanged = false;

                // A substring match after ToLower, so 'C:\Work\TEMP\Backup' is cleared; null or
                // empty paths are skipped.
                if (!string.IsNullOrEmpty(userSettings.FolderLocalBackup) && 
                    userSettings.FolderLocalBackup.ToLower().Contains("temp"))
                {
                    userSettings.FolderLocalBackup = string.Empty;
                    settingsChanged = true;
                }

                if (!string.IsNullOrEmpty(userSettings.FolderRecovery) && 
                    userSettings.FolderRecovery.ToLower().Contains("temp"))
                {
                    userSettings.FolderRecovery = string.Empty;
                    settingsChanged = true;
                }

                // FolderTemp is tested for 'tmp', not 'temp', so 'D:\tmp\work' is cleared but
                // 'D:\Temp' is kept.
                if (!string.IsNullOrEmpty(userSettings.FolderTemp) &&
                    userSettings.FolderTemp.ToLower().Contains("tmp"))
                {
                    userSettings.FolderTemp = string.Empty;
                    settingsChanged = true;
                }

                // Settings with no cleared folder are not written back.
                if (settingsChanged)
                {
                    userSettings.Save(settingsName);
                }
            }
        }

        private void updateUserSettings(IDbConnection connection)
        {
            using (var command = connection.CreateCommand())
            using (var trans = connection.BeginTransaction())
            {
                Program.Log.Debug("Fix the Folder Settings");
                fixFolderSettingsDefaults(command);
                Program.Log.Debug("................");
                trans.Commit();
            }
        }

        /// <summary>
        /// The update runs only when the column check reports FolderRecovery present.
        /// </summary>
        private void fixFolderSettingsDefaults(IDbCommand command)
        {
            // No WHERE clause: the column is blanked in every Settings row.
            command.CommandText = "UPDATE Settings SET FolderRecovery = ''";
            if (StorageDb.ColumnExists("Settings", "FolderRecovery"))
            {
                Program.Log.Debug(command.CommandText);
                command.ExecuteNonQuery();
            }
            else
            {
                Program.Log.Debug($@"Upgrade not required for FolderRecovery");
            }
        }
    }
}
