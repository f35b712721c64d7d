/*
 * When the storage database is older than 5.2.1, creates the Backup_Options table with a unique
 * index on Backup_Set_Instance_Pkey and adds an index on Local_Device(Pkey). Every statement uses
 * IF NOT EXISTS, so objects already present are left as they are.
 */
namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
	internal class UpgradeScriptTo_5_2_1 : UpgradeScriptSqlite
	{
		public UpgradeScriptTo_5_2_1(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
		{ }
		#region implemented abstract members of UpgradeScript

		/// <summary>
		/// Three parts: a stored 5.2 is below 5.2.1, and a stored 5.3 is not.
		/// </summary>
		protected override System.Version Version => new System.Version(5, 2, 1);

		protected override void RunImpl()
		{
			if (StorageDbVersion() < Version)
			{
				Program.Log.Debug(@"Create table Backup_Options");
				StorageDb.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS Backup_Options (Pkey INTEGER PRIMARY KEY AUTOINCREMENT, Backup_Set_Instance_Pkey INTEGER REFERENCES Backup_Set_Instance(Pkey), Options TEXT)");

				Program.Log.Debug(@"Create unique index on Backup_Options.Backup_Set_Instance_Pkey");
				// The unique index allows at most one Backup_Options row per non-null set
				// instance; a second insert for the same set fails.
				StorageDb.ExecuteNonQuery(@"CREATE UNIQUE INDEX IF NOT EXISTS Idx_Backup_Options_Backup_Set_Instance_Pkey ON Backup_Options (Backup_Set_Instance_Pkey)");

				Program.Log.Debug(@"CREATE INDEX IF NOT EXISTS Idx_Local_Device_Pkey ON Local_Device (Pkey)");
				StorageDb.ExecuteNonQuery(@"CREATE INDEX IF NOT EXISTS Idx_Local_Device_Pkey ON Local_Device (Pkey)");
			}
		}

		#endregion
	}
}
