/*
 * Upgrades to version 5.1 by copying per-credential settings from the config and protect databases
 * into StorageDb, and by copying two configuration files into the current application data folder.
 * The table copy runs only for a new storage database or one reporting a version below 5.1; the
 * file copy runs every time. For each Credentials row, UpsertCredentialsToStorage inserts a copy
 * into StorageDb and returns its new Id. The later steps write that Id as CredentialsId, while
 * selecting source rows by the old Id or by the credential's ExternalStorageType. Each table copy
 * after the credential insert opens its own StorageDb connection, prepares one parameterised
 * INSERT, runs it per source row and commits once after the loop.
 */
using DorbeVex.Common;
using System;
using System.IO;
using DorbeVex.Features.Upgrade;
using VALSAFEN.Client.Core.DB;
using DorbeVex.Common.DB;
using System.Data;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    /// <summary>
    /// V5.1
    /// </summary>
    class UpgradeScriptTo_5_1 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_1(UpgradeCommandLine commandLine)
            : base(commandLine)
        {
        }

        protected override Version Version => new Version(5, 1);

        protected override void RunImpl()
        {
            // Example: a storage database reporting 5.0 gives 5.0 < 5.1, so the tables are copied.
            // One reporting 5.1 or later skips the copy unless IsNewDatabase is set.
            if (IsNewDatabase || StorageDbVersion() < Version)
            {
                UpsertConfigTablesToStorage();
            }

            // The configuration files are handled on every run, whether or not the tables were
            // copied.
            CopyConfigFileIfNeeded("AppData.DorbeVex.Config");
            CopyConfigFileIfNeeded("AppData.DorbeVex.PluginConfig");
        }

        private void CopyConfigFileIfNeeded(string oldConfigFileName)
        {
            // The source lies under CommonApplicationDataFolderRoot, in a folder named by
            // PreviousProductName when that is set and by CurrentProductName otherwise.
            var oldFilePath = Path.Combine(CommonApplicationDataFolderRoot, PreviousProductName ?? CurrentProductName, oldConfigFileName);
            if (!File.Exists(oldFilePath))
            {
                // A missing file is logged and skipped; RunImpl still goes on to try the other
                // file.
                Program.Log.Warn(string.Format("Configuration File does not exist at {0}", oldFilePath));
                return;
            }

            Program.Log.Debug($"Versioning {oldConfigFileName} as well");
            var newFilePath = Path.Combine(CommonApplicationDataFolder, oldConfigFileName);

            // string.Equals compares ordinally and case-sensitively. Equal paths skip the copy,
            // since source and destination are then one file. Otherwise an existing file at the
            // destination is overwritten.
            if(!string.Equals(oldFilePath, newFilePath))
            {
                File.Copy(oldFilePath, newFilePath, true);
            }
        }

        private void UpsertConfigTablesToStorage()
        {
            Program.Log.Debug("Upgrading (6 à 3) Storage tables...");
            var credentials = MdbConfig.ExecuteQuery("SELECT * FROM Credentials");
            // Each credential goes through all five steps before the next one starts. An exception
            // in any step ends the loop.
            foreach (var credential in credentials)
            {
                // Convert.ToInt32 accepts whatever integer type the reader returns. This old Id
                // selects source rows in the config database; the new Id from
                // UpsertCredentialsToStorage is the one written to storage.
                var id = Convert.ToInt32(credential["Id"]);
                // The string form of the storage type filters the CacheRebuildState, CachedState
                // and LastRetentionTimeUtc rows. It also becomes the Location value in the copied
                // cache, retention, directory and plan rows.
                var externalStorage = credential["ExternalStorageType"].ToString();                
                // Runs first because every later step writes the storage Id it returns.
                var credId = UpsertCredentialsToStorage(credential);
                CopyCachedStateToStorage(credId, externalStorage);
                CopyStorageDirectoriesToStorage(credId, externalStorage, id);
                CopyBackupPlanSettingsToStorage(credId, id);
                CopyBackupPlanToStorage(credId, externalStorage, id);
            }
        }

        /// <summary>
        /// Inserts the credential into StorageDb and returns the Id that StorageDb gave it, which
        /// the caller passes to every later copy step.
        /// </summary>
        private int UpsertCredentialsToStorage(DatabaseRow credential)
        {
            Program.Log.Debug("Upgrading {0}...", credential["Username"]);

            // The fourteen placeholders are positional and must stay in step with the values array
            // below. Neither the old Id nor ExternalStorageType is inserted, so the storage row
            // gets a new Id.
            var updateCredsSql = "INSERT INTO Credentials (Username, Password, Host, Port, ExternalStorageRegion, IsUsedByBackupPlan, Domain, " +
                "ShareName, UseSsl, AuthToken, RefreshToken, TokenExpiration, AccountId, DisplayName) " +
                "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            StorageDb.ExecuteNonQuery(
                updateCredsSql, 
                new[] { 
                    credential["Username"], 
                    credential["Password"], 
                    credential["Host"], 
                    credential["Port"], 
                    credential["ExternalStorageRegion"], 
                    credential["IsUsedByBackupPlan"], 
                    credential["Domain"], 
                    credential["ShareName"], 
                    credential["UseSsl"], 
                    credential["AuthToken"], 
                    credential["RefreshToken"], 
                    credential["TokenExpiration"], 
                    credential["AccountId"], 
                    credential["DisplayName"] 
                });
            // The newest row of Credentials is the one inserted above.
            var credId = StorageDb.GetRowID<int>("Credentials");
            return credId;
        }

        private void CopyCachedStateToStorage(int credentialsId, string externalStorage)
        {
            Program.Log.Debug("Upgrading {0} Cached State...", externalStorage);
            // Each of the three tables gets its own connection and transaction, so a failure in a
            // later table does not undo a table already committed.
            using (IDbConnection storageDbConnection = StorageDb.NewConnection())
            using (IDbCommand updateCommand = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Cache Rebuild State...");
                int count = 0;
                updateCommand.CommandText = "INSERT INTO CacheRebuildState (Location, Path, Status, TotalSize, FileCount, ModificationDate, PlatformVolume, " +
                    "LastRebuildTime, BackupType) VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)";
                // The command text is set first and the connection opened before Prepare, which
                // needs both to compile the statement once for all rows.
                storageDbConnection.Open();
                updateCommand.Prepare();
                using (IDbTransaction transaction = storageDbConnection.BeginTransaction())
                {
                    // CacheRebuildState comes from MdbProtect, while CachedState and
                    // LastRetentionTimeUtc below come from MdbConfig.
                    foreach (DatabaseRow state in MdbProtect.ExecuteReader("SELECT * FROM CacheRebuildState WHERE ExternalStorageType = ?", externalStorage))
                    {
                        // A missing BackupType, whether null, DBNull or empty, becomes 'Backup'.
                        // For example, an empty value is written as 'Backup', while 'Restore'
                        // passes through unchanged.
                        var backupType = state["BackupType"] == null || state["BackupType"] == DBNull.Value || state["BackupType"].ToString() == string.Empty
                            ? "Backup"
                            : state["BackupType"].ToString();
                        // Location is filled with the storage type string instead of being read
                        // from the row. Seven values follow from the row in the INSERT's column
                        // order, with the computed BackupType last.
                        StorageDb.ExecuteNonQuery(
                            updateCommand,
                            new[]
                            {
                                externalStorage,
                                state["Path"],
                                state["Status"],
                                state["TotalSize"],
                                state["FileCount"],
                                state["ModificationDate"],
                                state["PlatformVolume"],
                                state["LastRebuildTime"],
                                backupType
                            });
                        // The pre-increment counts every row, so progress is logged at 5000, 10000
                        // and so on, and the final log shows the full total.
                        if (++count % 5000 == 0)
                        {
                            Program.Log.Debug("Upgraded {0} rows...", count);
                        }
                    }

                    // Commit runs once, after the loop. An exception before it leaves this table's
                    // transaction uncommitted.
                    transaction.Commit();
                    Program.Log.Debug("Upgraded {0} rows of Cache Rebuild State...", count);
                }
            }

            using (IDbConnection storageDbConnection = StorageDb.NewConnection())
            using (IDbCommand updateCommand = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Cached State...");
                int count = 0;
                updateCommand.CommandText = "INSERT INTO CachedState(CredentialsId, Location, BackupPlanId, Stats, TotalSize, Version) " +
                    "VALUES(?, ?, ?, ?, ?, ?)";
                storageDbConnection.Open();
                updateCommand.Prepare();
                using (IDbTransaction transaction = storageDbConnection.BeginTransaction())
                {
                    // CredentialsId is the new storage Id passed in, not a value taken from the
                    // source row.
                    foreach (DatabaseRow state in MdbConfig.ExecuteReader("SELECT * FROM CachedState WHERE ExternalStorageType = ?", externalStorage))
                    {
                        StorageDb.ExecuteNonQuery(
                            updateCommand, 
                            new[] { credentialsId,
                                externalStorage,
                                state["BackupPlanId"], 
                                state["Stats"], 
                                state["TotalSize"],
                                state["Version"] });
                        if (++count % 5000 == 0)
                        {
                            Program.Log.Debug("Upgraded {0} rows...", count);
                        }
                    }

                    transaction.Commit();
                    Program.Log.Debug("Upgraded {0} rows of Cached State...", count);
                }
            }

            using (IDbConnection storageDbConnection = StorageDb.NewConnection())
            using (IDbCommand updateCommand = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Last Retention Time Utc...");
                int count = 0;
                updateCommand.CommandText = "INSERT INTO LastRetentionTimeUtc (SoapId, Location, LastRetentionTimeUtc, PlatformVolume) VALUES(?, ?, ?, ?)";
                storageDbConnection.Open();
                updateCommand.Prepare();
                using (IDbTransaction transaction = storageDbConnection.BeginTransaction())
                {
                    // SoapId, LastRetentionTimeUtc and PlatformVolume are copied as stored; only
                    // Location is supplied, from the storage type.
                    foreach (DatabaseRow lastRet in MdbConfig.ExecuteReader("SELECT * FROM LastRetentionTimeUtc WHERE ExternalStorageType = ?", externalStorage))
                    {
                        StorageDb.ExecuteNonQuery(updateCommand, new[]
                        {
                            lastRet["SoapId"],
                            externalStorage,
                            lastRet["LastRetentionTimeUtc"],
                            lastRet["PlatformVolume"]
                        });
                        if (++count % 5000 == 0)
                        {
                            Program.Log.Debug("Upgraded {0} rows...", count);
                        }
                    }

                    transaction.Commit();
                    Program.Log.Debug("Upgraded {0} rows of Last Retention Time Utc...", count);
                }
            }
        }

        /// <summary>
        /// id is the old config credential Id and credentialsId is the new storage Id. The
        /// directories and the live-backup settings are both selected by credential.
        /// </summary>
        private void CopyStorageDirectoriesToStorage(int credentialsId, string externalStorage, int id)
        {
            Program.Log.Debug("Upgrading {0} Storage Directories...", externalStorage);
            using (var storageDbConnection = StorageDb.NewConnection())
            using (var command = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Storage Directories...");
                var count = 0;
                command.CommandText = "INSERT INTO StorageDirectories (Location, SoapId, BackupPlanId, EnableCaseInsensitiveMatching, UseExclusionSets, " +
                    "StandaloneBackupDir, PlatformVolume, IsRemoved, CredentialsId) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?);";
                storageDbConnection.Open();
                command.Prepare();
                using (var transaction = storageDbConnection.BeginTransaction())
                {
                    // count is raised and checked before the insert, so the log line at 5000 is
                    // written just before that row is inserted.
                    foreach (DatabaseRow storage in MdbConfig.ExecuteReader("SELECT * FROM StorageDirectories WHERE CredentialsId = ?", id))
                    {
                        if (++count % 5000 == 0)
                        {
                            Program.Log.Debug("Upgraded {0} rows...", count);
                        }
                        // Location takes the storage type and CredentialsId takes the new Id. The
                        // other seven values are copied from the source row in column order.
                        StorageDb.ExecuteNonQuery(command, new[]
                        {
                            externalStorage,
                            storage["SoapId"],
                            storage["BackupPlanId"],
                            storage["EnableCaseInsensitiveMatching"],
                            storage["UseExclusionSets"],
                            storage["StandaloneBackupDir"],
                            storage["PlatformVolume"],
                            storage["IsRemoved"],
                            credentialsId
                        });
                    }
                    transaction.Commit();
                    Program.Log.Debug("Upgraded {0} rows of Storage Directories...", count);
                }
            }
            // A second pass over the same StorageDirectories rows writes one LiveBackup row per
            // directory row. For example, a credential with three directory rows gets three
            // LiveBackup rows, all with the new credentialsId.
            using (var storageDbConnection = StorageDb.NewConnection())
            using (var command = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Live Backup settings...");
                command.CommandText = "INSERT INTO LiveBackup (CredentialsId, LiveBackupDir, LiveBackupDataPath, LiveBackupMaxWaitTimeInMins, EnableComputerSleep) " +
                    "VALUES (?, ?, ?, ?, ?)";
                storageDbConnection.Open();
                command.Prepare();
                using (var transaction = storageDbConnection.BeginTransaction())
                {
                    foreach (DatabaseRow storage in MdbConfig.ExecuteReader("SELECT * FROM StorageDirectories WHERE CredentialsId = ?", id))
                    {
                        StorageDb.ExecuteNonQuery(command, new[]
                        {
                            credentialsId,
                            storage["LiveBackupDir"],
                            storage["LiveBackupDataPath"],
                            storage["LiveBackupMaxWaitTimeInMins"],
                            storage["EnableComputerSleep"]
                        });
                    }
                    // LiveBackup rows are committed separately from the directory rows, so a
                    // failure here leaves the directories already committed.
                    transaction.Commit();
                }
            }
            Program.Log.Debug("Upgraded {0} Storage Directories", externalStorage);
        }

        /// <summary>
        /// Copies ExclusionSetItem, PluginProperty and SavedSet rows of the old credential Id, each
        /// table in its own connection and transaction, and writes credentialsId in place of the
        /// old Id. All other listed columns, BackupPlanId and ParentId among them, keep their
        /// stored values.
        /// </summary>
        private void CopyBackupPlanSettingsToStorage(int credentialsId, int id)
        {
            Program.Log.Debug("Upgrading Backup Plan settings of credentials {0}...", id);
            using (var storageDbConnection = StorageDb.NewConnection())
            using (var cmd = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Exclusion Set...");
                cmd.CommandText = "INSERT INTO ExclusionSetItem (CredentialsId, BackupPlanId, OriginalPath, CustomData, IsUnixHiddenFile, IsWindowsHiddenFile) " +
                    "VALUES (?, ?, ?, ?, ?, ?);";
                storageDbConnection.Open();
                cmd.Prepare();
                using (var transaction = storageDbConnection.BeginTransaction())
                {
                    // The source columns IsDotFile and IsHiddenFile feed IsUnixHiddenFile and
                    // IsWindowsHiddenFile, in that order; the insert relies on this order.
                    foreach (DatabaseRow excludedSetItem in MdbConfig.ExecuteReader("SELECT * FROM ExclusionSetItem WHERE CredentialsId = ?", id))
                    {
                        StorageDb.ExecuteNonQuery(cmd, new[]
                        {
                            credentialsId,
                            excludedSetItem["BackupPlanId"],
                            excludedSetItem["OriginalPath"],
                            excludedSetItem["CustomData"],
                            excludedSetItem["IsDotFile"],
                            excludedSetItem["IsHiddenFile"]
                        });
                    }
                    transaction.Commit();
                }
            }
            using (var storageDbConnection = StorageDb.NewConnection())
            using (var cmd = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Plugin Property...");
                cmd.CommandText = "INSERT INTO PluginProperty (CredentialsId, CliReferenceKey, Description, Label, PluginName, Value, ParentId)" +
                    " VALUES (?, ?, ?, ?, ?, ?, ?)";
                storageDbConnection.Open();
                cmd.Prepare();
                using (var transaction = storageDbConnection.BeginTransaction())
                {
                    // Plugin properties and saved sets log no row counts, only the start of each
                    // table.
                    foreach (DatabaseRow property in MdbConfig.ExecuteReader("SELECT * FROM PluginProperty WHERE CredentialsId = ?", id))
                    {
                        StorageDb.ExecuteNonQuery(cmd, new[]
                        {
                            credentialsId,
                            property["CliReferenceKey"],
                            property["Description"],
                            property["Label"],
                            property["PluginName"],
                            property["Value"],
                            property["ParentId"]
                        });
                    }
                    transaction.Commit();
                }
            }
            using (var storageDbConnection = StorageDb.NewConnection())
            using (var command = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Saved Sets...");
                command.CommandText = "INSERT INTO SavedSet (CredentialsId, ProtectMode, Data) VALUES (?, ?, ?)";
                storageDbConnection.Open();
                command.Prepare();
                using (var transaction = storageDbConnection.BeginTransaction())
                {
                    foreach (DatabaseRow savedSet in MdbConfig.ExecuteReader("SELECT * FROM SavedSet WHERE CredentialsId = ?", id))
                    {
                        // SavedSet rows carry ProtectMode and Data unchanged; only the credential
                        // is remapped.
                        StorageDb.ExecuteNonQuery(command, new[]
                        {
                            credentialsId,
                            savedSet["ProtectMode"],
                            savedSet["Data"]
                        });
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Unlike the other tables, BackupPlan keeps its old Id in storage. Plans are selected by
        /// the old credential Id and written with the new storage Id, so each plan is copied once.
        /// </summary>
        private void CopyBackupPlanToStorage(int credentialsId, string externalStorage, int id)
        {
            Program.Log.Debug("Upgrading {0} Backup Plan...", externalStorage);
            using (IDbConnection storageDbConnection = StorageDb.NewConnection())
            using (IDbCommand updateCommand = storageDbConnection.CreateCommand())
            {
                Program.Log.Debug("Upgrading Backup Plans...");
                int count = 0;
                updateCommand.CommandText = "INSERT INTO BackupPlan (Location, Id, EncryptionPassword, ExcludedSetProtectedStatus, ExclusionsEnabled, CredentialsId)" +
                    " VALUES(?, ?, ?, ?, ?, ?)";
                storageDbConnection.Open();
                updateCommand.Prepare();
                using (IDbTransaction transaction = storageDbConnection.BeginTransaction())
                {
                    // Two columns change name on the way: ExcludedSetProtectedStatusItems fills
                    // ExcludedSetProtectedStatus and UseInclusionsAndExclusions fills
                    // ExclusionsEnabled, matched by position in the values array.
                    foreach (DatabaseRow backupPlan in MdbConfig.ExecuteReader("SELECT * FROM BackupPlan WHERE CredentialsId = ?", id))
                    {
                        StorageDb.ExecuteNonQuery(
                            updateCommand,
                            new[]
                            {
                                externalStorage,
                                backupPlan["Id"],
                                backupPlan["EncryptionPassword"],
                                backupPlan["ExcludedSetProtectedStatusItems"],
                                backupPlan["UseInclusionsAndExclusions"],
                                credentialsId
                            });
                        if (++count % 5000 == 0)
                        {
                            Program.Log.Debug("Upgraded {0} rows...", count);
                        }
                    }

                    transaction.Commit();
                    Program.Log.Debug("Upgraded {0} rows of Backup Plan...", count);
                }
            }
        }
    }
}
