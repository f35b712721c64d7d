/*
 * Moves the storage database to 5.10 by rebuilding backup_set_instance, Available_Set,
 * Cached_Data, File_Exclusion_Pattern, imagestream_policy and Retention_Policies under new column
 * names, and by adding tables and columns. A Uuid-to-Name map is read from backup_set_instance
 * before anything is dropped. Each later rebuild then stores the set name where the old table held
 * a numeric set reference. Storage writes go through one command on one connection inside one
 * transaction, in the order RunImpl calls them, and commit together at the end. Separately, every
 * *.valsafen settings database in the common application data folder gets new columns and a
 * key/value table on every run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using DorbeVex.Client.Library.Core;
using DorbeVex.Features.Upgrade.Settings;
using DorbeVex.Common.DB;
using ImagestreamPolicy = VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy;


namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
	internal class UpgradeScriptTo_5_10 : UpgradeScriptSqlite
	{
		public UpgradeScriptTo_5_10(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
		{ }

		#region implemented abstract members of UpgradeScript

		/// <summary>
		/// Compared with StorageDbVersion() in RunImpl; two parts, so a stored 5.2.1 is below it
		/// (minor 2 &lt; 10) and 5.11 is not.
		/// </summary>
		protected override Version Version => new Version(5, 10);



		protected override void RunImpl()
		{
			// Only the storage steps depend on this check; the settings-file step after the block
			// runs whatever the stored version is.
			if (StorageDbVersion() < Version)
			{
				// Read before upgradeBackupSetInstanceTable drops the table, because every rebuild
				// below looks old set references up here. ToDictionary throws on a repeated Uuid,
				// which stops the upgrade before any table is touched.
				var backupSetInstanceRows = StorageDb.ExecuteQuery("SELECT Uuid, Name FROM backup_set_instance")
					.ToDictionary(d => d.As<long>("Uuid"), d => d.As<string>("Name"));

				using (var connection = StorageDb.NewConnection())
				using (var command = connection.CreateCommand())
				{
					connection.Open();
					using (var trans = connection.BeginTransaction())
					{
						Program.Log.Debug("Begin upgrade of Storage.db");

						// Must come first, because createImageStreamPolicies later deletes from
						// this table by the new BackupOption column name.
						upgradeBackupSetInstanceTable(command, backupSetInstanceRows);
						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Available_Set.db");
						// This and the next three rebuilds look up every old set id in
						// backupSetInstanceRows. An id with no entry throws KeyNotFoundException,
						// and Commit below is never reached.
						upgradeAvailableSet(command, backupSetInstanceRows);

						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Cached_Data.db");
						upgradeCachedData(command, backupSetInstanceRows);

						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade File_Exclusion_Pattern.db");
						upgradeFileExclusionPattern(command, backupSetInstanceRows);

						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Imagestream_Policy.db");
						// Must stay before createImageStreamPolicies, which reads this rebuilt
						// table and expects set names in Backup_Set_Instance_Pkey.
						upgradeImageStreamPolicy(command, backupSetInstanceRows);

						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Retention_Policies.db");
						upgradeRetentionPolicy(command);

						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Retention_Policy_Details.db");
						createTableRetentionDayOfMonthAdditional(StorageDb, command);

						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Retention_Policy_Schedule.db");
						upgradeRetentionPolicySchedule(command);
						Program.Log.Debug("................");
						Program.Log.Debug("Upgrade Storage_Server_Instance.db");
						// Depends on two earlier steps: it reads imagestream_policy as rebuilt
						// above and deletes from backup_set_instance as rebuilt by the first step.
						createImageStreamPolicies(command);

						Program.Log.Debug("................");
						Program.Log.Debug("Create table Retention_Day_Of_Month_Additional");
						updateBackupLocationInfo(command);

						Program.Log.Debug("................");
						// Reached only when every step above returned without throwing.
						trans.Commit();
					}
				}
			}

			// Runs outside the version check, so it repeats on each upgrade. Its column checks and
			// CREATE TABLE IF NOT EXISTS mean a repeat adds nothing.
			updateCommonApplicationDataUserSettings();
		}

		/// <summary>
		/// Each column is added only if absent, so a table that already has one gets just the
		/// other. Existing rows get PassphraseLocation 0 and a null Passphrase, and the 5.11 script
		/// skips null passphrases when encrypting.
		/// </summary>
		private void updateBackupLocationInfo(IDbCommand command)
		{
			if (!StorageDb.ColumnExists("Backup_Location_Info", "PassphraseLocation"))
			{
				command.CommandText = "ALTER TABLE Backup_Location_Info ADD COLUMN PassphraseLocation INTEGER DEFAULT 0";
				Program.Log.Debug(command.CommandText);
				StorageDb.ExecuteNonQuery(command);
			}

			if (!StorageDb.ColumnExists("Backup_Location_Info", "Passphrase"))
			{
				command.CommandText = "ALTER TABLE Backup_Location_Info ADD COLUMN Passphrase TEXT";
				Program.Log.Debug(command.CommandText);
				StorageDb.ExecuteNonQuery(command);
			}
		}

		/// <summary>
		/// IF NOT EXISTS makes this do nothing when the table is already there; no rows are added
		/// either way.
		/// </summary>
		private void upgradeRetentionPolicySchedule(IDbCommand command)
		{
			command.CommandText =
				@"CREATE TABLE IF NOT EXISTS Retention_Policy_Schedule (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, BackupSetInstanceID TEXT NOT NULL, ScheduleDate INTEGER DEFAULT 0);";
			StorageDb.ExecuteNonQuery(command);
		}

		/// <summary>
		/// Turns each non-Simple imagestream policy group into one Imagestream_Policy_Table row,
		/// then removes the backup_set_instance rows whose BackupOption is IsImagestream.
		/// </summary>
		private void createImageStreamPolicies(IDbCommand command)
		{
			var backupOption = BackupOption.IsImagestream;
			// Grouping by set instance with Max(Pkey) picks one row per set; for a set with policy
			// rows Pkey 4 and 9, the row with Pkey 9 is the one meant.
			// Read on the transaction's connection, so the rebuilt rows (set names, which the
			// INTEGER column holds as text) are the ones read.
			command.CommandText =
				 @"SELECT Max(Pkey) as MaxPkey, CAST(Backup_Set_Instance_Pkey AS TEXT) AS Backup_Set_Instance_Pkey, Policy FROM imagestream_policy 
                    WHERE Policy <> 'Simple'  Group By Backup_Set_Instance_Pkey";
			var backupSetInstanceRows = StorageDb.ExecuteQuery(command);

			command.CommandText =
				@"INSERT INTO Imagestream_Policy_Table(UUID, BackupSetInstanceId, ImagestreamPath, PolicyType, SimpleYearResetDayOfYear) VALUES (?, ?, ?, ?, ?)";
			// Prepared once and reused for each insert; only the parameter values change per row.
			command.Prepare();

			// Each group gets a new random GUID as UUID, the set name as BackupSetInstanceId, the
			// Policy text as ImagestreamPath, type Replicate and reset day 0. No rows selected
			// means no inserts.
			foreach (var row in backupSetInstanceRows)
			{
				var uuid = Guid.NewGuid().ToString();
				var backupSetInstanceId = row["Backup_Set_Instance_Pkey"].ToString();
				var imageStreamPath = row["Policy"].ToString();
				var policyType = ImagestreamPolicy.ImageStreamPolicyType.Replicate;

				StorageDb.ExecuteNonQuery(command, uuid, backupSetInstanceId, imageStreamPath, policyType, 0);
			}

			// Runs after the inserts; those read imagestream_policy, not this table, so the delete
			// does not change what was copied.
			command.CommandText =
				@"DELETE FROM Backup_Set_Instance WHERE BackupOption = ?";
			StorageDb.ExecuteNonQuery(command, backupOption);
		}

		/// <summary>
		/// Copies every old row into the new schema: Set_ID goes to SetID, Backup_Option to
		/// BackupOption and Schduler_Type to SchedulerType. Pkey is inserted explicitly so existing
		/// ids keep their values. LastBackupDate and CurrentBackupSetSize are left null.
		/// </summary>
		private void upgradeBackupSetInstanceTable(IDbCommand command, Dictionary<long, string> backupSetInstanceRows)
		{
			// Read before the DROP; once the table is gone, these rows are the only copy.
			var rows = StorageDb.ExecuteQuery("SELECT * FROM backup_set_instance");
			command.CommandText = "DROP Table backup_set_instance";
			command.ExecuteNonQuery();

			command.CommandText =
				@"CREATE TABLE backup_set_instance (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, Uuid TEXT, Name TEXT, SetID TEXT, BackupOption INTEGER DEFAULT(0), Status INTEGER DEFAULT(0), SchedulerType INTEGER DEFAULT(0), LastBackupDate INTEGER, CurrentBackupSetSize INTEGER);";
			command.ExecuteNonQuery();

			command.CommandText =
				@"INSERT INTO backup_set_instance (Pkey, Uuid, Name, SetID, BackupOption, Status, SchedulerType) VALUES (?,?,?,?,?,?,?)";

			foreach (var row in rows)
			{
				// Name is looked up by the row's own Uuid in a map built from this same table, so
				// it carries over the row's old Name.
				StorageDb.ExecuteNonQuery(
					command, row["Pkey"], row["Uuid"], backupSetInstanceRows[row.As<long>("Uuid")], row["Set_ID"],
					row["Backup_Option"], row["Status"], row["Schduler_Type"]);
			}
		}

		/// <summary>
		/// Rebuilds Retention_Policies with one row per policy name. The old Name goes into
		/// BackupSetInstanceID. Last_Modified only decides between duplicates and is not carried
		/// over.
		/// </summary>
		private void upgradeRetentionPolicy(IDbCommand command)
		{
			var rows = StorageDb.ExecuteQuery("SELECT * FROM Retention_Policies");

			command.CommandText = "DROP Table Retention_Policies";
			command.ExecuteNonQuery();

			command.CommandText =
				@"CREATE TABLE Retention_Policies (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, BackupSetInstanceID TEXT NOT NULL, StorageAccount TEXT NOT NULL, PolicyType INTEGER DEFAULT 0, StorerID TEXT NOT NULL, Limit_Data INTEGER DEFAULT 0, IncrementalOnly INTEGER DEFAULT 0, Create_Catalogs INTEGER DEFAULT 0)";
			command.ExecuteNonQuery();

			// Names compare ignoring case. If 'DAILY' was modified later than 'Daily', the 'DAILY'
			// row wins, but the key stays 'Daily' because the indexer keeps the first key. On
			// equal Last_Modified the first row read stays. A null Name throws from the
			// dictionary.
			var latestRowsByName = new Dictionary<string, DatabaseRow>(StringComparer.OrdinalIgnoreCase);
			foreach (var row in rows)
			{
				var name = row.As<string>("Name");
				DatabaseRow existingRow;
				if (latestRowsByName.TryGetValue(name, out existingRow))
				{
					Program.Log.Warn("Duplicate retention policy found for " + name);
					if (row.As<DateTime>("Last_Modified") > existingRow.As<DateTime>("Last_Modified"))
					{
						latestRowsByName[name] = row;
					}
				}
				else
				{
					latestRowsByName[name] = row;
				}
			}

			command.CommandText =
				@"INSERT INTO Retention_Policies (Pkey, BackupSetInstanceID, StorageAccount, PolicyType, StorerID, Limit_Data, IncrementalOnly, Create_Catalogs) VALUES (?,?,?,?,?,?,?,?)";

			// The kept row's own Pkey is reused; the Pkeys of discarded duplicates disappear.
			foreach (var pair in latestRowsByName)
			{
				var row = pair.Value;
				StorageDb.ExecuteNonQuery(
					command, row["Pkey"], pair.Key, row["Storage_Account"], row["Policy_Type"],
					row["Storer_ID"], row["Limit_Data"], row["Incremental_Only"], row["Create_Catalogs"]);
			}
		}

		/// <summary>
		/// Follows the read, drop, create and copy pattern with Pkey kept. Backup_Set_Instance_Id
		/// becomes the set name: with the map holding 7 to 'Daily', a row with id 7 stores 'Daily'
		/// in BackupSetInstanceId.
		/// </summary>
		private void upgradeAvailableSet(IDbCommand command, Dictionary<long, string> backupSetInstanceRows)
		{
			var rows = StorageDb.ExecuteQuery("SELECT * FROM Available_Set");
			command.CommandText = "DROP Table Available_Set";
			command.ExecuteNonQuery();

			command.CommandText
				=
				@"CREATE TABLE Available_Set (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, BackupSetInstanceId TEXT, OtherDeviceGuid TEXT, BackupLocationInfo_Pkey INTEGER, Storer_GUID TEXT, Storer_Name TEXT, Description TEXT, Set_ID TEXT, Set_GUID TEXT, Set_Creation_Date INTEGER, Type_Value INTEGER, Set_File_Path TEXT, Set_Key_File_Path TEXT);";
			command.ExecuteNonQuery();

			command.CommandText =
				@"INSERT INTO Available_Set (Pkey, BackupSetInstanceId, OtherDeviceGuid, BackupLocationInfo_Pkey, Storer_GUID, Storer_Name, Description, Set_ID, Set_GUID, Set_Creation_Date, Type_Value, Set_File_Path, Set_Key_File_Path) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?)";

			foreach (var row in rows)
			{
				StorageDb.ExecuteNonQuery(
					command, row["Pkey"], backupSetInstanceRows[row.As<long>("Backup_Set_Instance_Id")],
					row["Other_Device_Guid"], row["Backup_Location_Info_Pkey"], row["Storer_Guid"],
					row["Storer_Name"], row["Description"], row["Set_ID"], row["Set_GUID"], row["Set_Creation_Date"],
					row["Type_Value"], row["Set_File_Path"], row["Set_Key_File_Path"]);
			}
		}

		/// <summary>
		/// Storer_Guid moves into StorageServerAccount and Path into CachedDataPath, and the
		/// numeric set id becomes the set name as in the other rebuilds.
		/// </summary>
		private void upgradeCachedData(IDbCommand command, Dictionary<long, string> backupSetInstanceRows)
		{
			var rows = StorageDb.ExecuteQuery("SELECT * FROM Cached_Data");
			command.CommandText = "DROP Table Cached_Data";
			command.ExecuteNonQuery();

			command.CommandText =
				@"CREATE TABLE Cached_Data (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, BackupSetInstanceId TEXT, StorageServerAccount TEXT, CachedDataPath TEXT, LastModified INTEGER, Size INTEGER, Age INTEGER, Flags INTEGER)";
			command.ExecuteNonQuery();

			command.CommandText =
				$@"INSERT INTO Cached_Data (Pkey, BackupSetInstanceId, StorageServerAccount, CachedDataPath, LastModified, Size, Age, Flags) VALUES ( ?, ?, ?, ?, ?, ?, ?, ? )";

			foreach (var row in rows)
			{
				StorageDb.ExecuteNonQuery(
					command, row["Pkey"], backupSetInstanceRows[row.As<long>("Backup_Set_Instance_Id")], row["Storer_Guid"],
					row["Path"], row["Last_Modified"], row["Size"], row["Age"], row["Flags"]);
			}
		}

		/// <summary>
		/// Match_Type becomes MatchType and Case_Sensitivity becomes CaseSensitive. A set id
		/// missing from the map throws before the remaining rows are copied.
		/// </summary>
		private void upgradeFileExclusionPattern(
			IDbCommand command, Dictionary<long, string> backupSetInstanceRows)
		{
			var rows = StorageDb.ExecuteQuery("SELECT * FROM File_Exclusion_Pattern");
			command.CommandText = "DROP Table File_Exclusion_Pattern";
			command.ExecuteNonQuery();

			command.CommandText =
				@"CREATE TABLE File_Exclusion_Pattern (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, BackupSetInstanceId TEXT, Pattern TEXT, MatchType INTEGER, CaseSensitive INTEGER);";
			command.ExecuteNonQuery();

			command.CommandText =
				@"INSERT INTO File_Exclusion_Pattern (Pkey, BackupSetInstanceId, Pattern, MatchType, CaseSensitive) VALUES ( ?, ?, ?, ?, ?)";

			foreach (var row in rows)
			{
				StorageDb.ExecuteNonQuery(
					command, row["Pkey"], backupSetInstanceRows[row.As<long>("Backup_Set_Instance_Id")], row["Pattern"],
					row["Match_Type"],
					row["Case_Sensitivity"]);
			}
		}

		/// <summary>
		/// Keeps the table and most column names, but columns left out of the new CREATE, such as
		/// Retention_Action, are dropped. Backup_Set_Instance_Pkey now holds the set name in an
		/// INTEGER column. SQLite stores non-numeric text there as text, but a name like '42'
		/// becomes the integer 42, and createImageStreamPolicies reads the column back with CAST AS
		/// TEXT.
		/// </summary>
		private void upgradeImageStreamPolicy(IDbCommand command, Dictionary<long, string> backupSetInstanceRows)
		{
			var rows = StorageDb.ExecuteQuery("SELECT * FROM imagestream_policy");
			command.CommandText = "DROP Table imagestream_policy";
			command.ExecuteNonQuery();

			command.CommandText
				=
				@"CREATE TABLE imagestream_policy (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, Backup_Set_Instance_Pkey INTEGER, Policy TEXT NOT NULL, Policy_Type INTEGER, Schedule_Policy_Type INTEGER, Schedule_Policy_GUID TEXT, Schedule_Policy_Name TEXT, Yearly_Reset_Day_Of_Year INTEGER, Recreate_Container_Daily INTEGER)";
			command.ExecuteNonQuery();

			command.CommandText
				=
				@"INSERT INTO imagestream_policy (Pkey, Backup_Set_Instance_Pkey, Policy, Policy_Type, Schedule_Policy_Type, Schedule_Policy_GUID, Schedule_Policy_Name, Yearly_Reset_Day_Of_Year, Recreate_Container_Daily) VALUES (?,?,?,?,?,?,?,?,?)";

			foreach (var row in rows)
			{
				StorageDb.ExecuteNonQuery(
					command, row["Pkey"], backupSetInstanceRows[row.As<long>("Backup_Set_Instance_Pkey")], row["Policy"],
					row["Policy_Type"], row["Schedule_Policy_Type"], row["Schedule_Policy_GUID"],
					row["Schedule_Policy_Name"], row["Yearly_Reset_Day_Of_Year"], row["Recreate_Container_Daily"]);
			}
		}

		/// <summary>
		/// Each file matching *.valsafen in the common application data folder is opened as its own
		/// SQLite database and migrated in its own transaction, so one file's failure does not undo
		/// files already committed.
		/// </summary>
		private void updateCommonApplicationDataUserSettings()
		{
			// Only the top folder is searched. A missing folder makes GetFiles throw, and no match
			// gives an empty array, which the branch below logs before returning.
			var userSettingsFiles = Directory.GetFiles(CommonApplicationDataFolder, "*.valsafen");
			if (userSettingsFiles == null || userSettingsFiles.Length == 0)
			{
				Program.Log.Debug($"No UserSettings.valsafen files found at {CommonApplicationDataFolder}. Skipping migration.");
				return;
			}

			foreach (var userSettingsFilePath in userSettingsFiles)
			{
				var db = new Database(new SqliteDatabaseAdapter(userSettingsFilePath))
				{
					Log = Program.Log
				};

				Program.Log.Debug("Migrating User Settings {db} to latest", db);
				using (var connection = db.NewConnection())
				using (var command = connection.CreateCommand())
				{
					connection.Open();
					using (var trans = connection.BeginTransaction())
					{
						// Each column is added only when missing, so an already migrated file is
						// left as it was.
						if (!db.ColumnExists("Settings", "SecondaryServerMonitorBackupMaximumNumberDays"))
						{
							// Existing rows take 8 for the new column; the two CLOB columns below
							// start null.
							command.CommandText
								=
								"ALTER TABLE `Settings` ADD COLUMN `SecondaryServerMonitorBackupMaximumNumberDays` INTEGER DEFAULT 8";
							command.ExecuteNonQuery();
						}

						if (!db.ColumnExists("Settings", "NotificationsSecondaryServerEmail"))
						{
							command.CommandText
								= "ALTER TABLE `Settings` ADD COLUMN `NotificationsSecondaryServerEmail` CLOB NULL";
							command.ExecuteNonQuery();
						}

						if (!db.ColumnExists("Settings", "NotificationsSecondaryServerAlertBodyText"))
						{
							command.CommandText
								= "ALTER TABLE `Settings` ADD COLUMN `NotificationsSecondaryServerAlertBodyText` CLOB NULL";
							command.ExecuteNonQuery();
						}

						Program.Log.Debug($@"Settings in in key/value pairs");
						// IF NOT EXISTS keeps any key/value rows already stored; the table is
						// created empty otherwise.
						command.CommandText = @"CREATE TABLE IF NOT EXISTS Settings_KeyValue (Key VARCHAR, Value VARCHAR)";
						command.ExecuteNonQuery();
						trans.Commit();
						Program.Log.Debug("................");
					}
				}
			}
		}

		/// <summary>
		/// A column check on the foreign-key column serves as the table check: the table is created
		/// only when that column is not found. ON DELETE CASCADE removes a policy's extra days with
		/// its Retention_Policies row when SQLite foreign keys are enabled. The index uses IF NOT
		/// EXISTS, so a repeat creates nothing.
		/// </summary>
		private void createTableRetentionDayOfMonthAdditional(IDatabase database, IDbCommand command)
		{
			if (!database.ColumnExists("Retention_Day_Of_Month_Additional", "Retention_Policies_Pkey"))
			{
				command.CommandText =
					"CREATE TABLE Retention_Day_Of_Month_Additional (Id INTEGER PRIMARY KEY AUTOINCREMENT,Retention_Policies_Pkey INTEGER NOT NULL,Date INTEGER NOT NULL,FOREIGN KEY (Retention_Policies_Pkey) REFERENCES Retention_Policies (Pkey) ON DELETE CASCADE)";
				command.ExecuteNonQuery();
			}

			command.CommandText =
				"CREATE INDEX IF NOT EXISTS Idx_Retention_Day_Of_Month_Additional_Retention_Policies_Pkey ON Retention_Day_Of_Month_Additional (Retention_Policies_Pkey)";
			command.ExecuteNonQuery();
		}

		#endregion
	}
}
