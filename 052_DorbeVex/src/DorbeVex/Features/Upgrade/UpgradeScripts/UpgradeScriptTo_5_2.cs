/*
 * When the storage database is older than 5.2, adds FilterType and FilterMethod to
 * Backup_Selection and fills them from each row's old Type and Matching_Type. It also adds three
 * columns to Backup_Options and renumbers Retention_Action in imagestream_policy. Only the
 * Backup_Selection fill runs in a transaction opened here. The ALTERs and the Retention_Action
 * updates each go through StorageDb.ExecuteNonQuery on their own.
 */
using System.Linq;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using DorbeVex.Features.Upgrade.UpgradeScripts;
namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
	internal class UpgradeScriptTo_5_2 : UpgradeScriptSqlite
	{
		public UpgradeScriptTo_5_2(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
		{ }

		#region implemented abstract members of UpgradeScript

		protected override System.Version Version => new System.Version(5, 2);

		protected override void RunImpl()
		{
			if (StorageDbVersion() < Version)
			{
				upgradeBackupSelection();

				Program.Log.Debug("Add Upgraded column to Backup_Options Table");
				// These three ALTERs have no column check. Existing rows take the defaults:
				// Upgraded 0, FilterSource 0, FilterExternalDrives 1.
				StorageDb.ExecuteNonQuery(@"ALTER TABLE Backup_Options ADD COLUMN Upgraded INTEGER DEFAULT 0");

				Program.Log.Debug("Add FilterSource column to Backup_Options Table");
				StorageDb.ExecuteNonQuery(@"ALTER TABLE Backup_Options ADD COLUMN FilterSource INTEGER DEFAULT 0");

				Program.Log.Debug("Add FilterExternalDrives column to Backup_Options Table");
				StorageDb.ExecuteNonQuery(@"ALTER TABLE Backup_Options ADD COLUMN FilterExternalDrives INTEGER DEFAULT 1");

				upgradeImageStreamPolicy();
			}
		}

		private void upgradeBackupSelection()
		{
			Program.Log.Debug("Check whether need to add FilterType and FilterMethod columns to Backup_Selection");

			// Every row is read for the update below; the first shows which columns already exist.
			var dbBackupSelectionRows =
				StorageDb.ExecuteQuery(@"SELECT * FROM Backup_Selection");
			// An empty table has no row to inspect, so the columns are added without a check.
			if (dbBackupSelectionRows.Count > 0)
			{
				var hasFilterType = dbBackupSelectionRows.First().HasField("FilterType");
				var hasFilterMethod = dbBackupSelectionRows.First().HasField("FilterMethod");
				// The step is skipped only when both columns are present.
				if (hasFilterType && hasFilterMethod)
				{
					Program.Log.Debug("No need to add FilterType and FilterMethod columns to Backup_Selection");
					return;
				}
			}

			Program.Log.Debug("Add FilterType and FilterMethod columns to Backup_Selection");
			StorageDb.ExecuteNonQuery(@"ALTER TABLE Backup_Selection ADD COLUMN FilterType INTEGER DEFAULT 2");

			Program.Log.Debug("Add FilterMethod column to Backup_Selection");
			StorageDb.ExecuteNonQuery(@"ALTER TABLE Backup_Selection ADD COLUMN FilterMethod INTEGER DEFAULT 0" );
			
			// The rows were read before the ALTERs, so they still carry the old Type and
			// Matching_Type values copied here.
			using (var connection = StorageDb.NewConnection())
			using (var command = connection.CreateCommand())
			{
				Program.Log.Debug("Upgrade Backup_Selection");

				// Counts rows updated and is not a key. With 12000 rows, progress is logged at
				// 5000 and 10000, and 12000 is logged at the end.
				var pkey = 0;
				command.CommandText = "UPDATE Backup_Selection SET FilterType = ?, FilterMethod = ? WHERE Pkey = ?";
				connection.Open();
				// Prepared once and reused with new values for every row.
				command.Prepare();

				using (var trans = connection.BeginTransaction())
				{
					foreach (var row in dbBackupSelectionRows)
					{
						StorageDb.ExecuteNonQuery(command, row["Type"], row["Matching_Type"], row["Pkey"]);

						if ((pkey = pkey + 1) % 5000 == 0)
						{
							Program.Log.Debug("{count}  rows upgraded in BackupSelection", pkey);
						}
					}
					trans.Commit();
					Program.Log.Debug("Upgrade of {count} rows in Backup_Selection", pkey);
				}
			}
		}

		private void upgradeImageStreamPolicy()
		{
			var rows = StorageDb.ExecuteQuery(@"SELECT Pkey, Retention_Action, Retention_Modifier, Retention_Unit, Backup_Set_Instance_Pkey FROM imagestream_policy");
			if (rows.Count > 0)
			{
				Program.Log.Debug("Upgrade Retention_Action values in imagestream_policy");
			}

			foreach (var row in rows)
			{
				var imageStreamPolicyPkey = System.Convert.ToInt32(row["Pkey"]);
				var storagerPolicyType = 0;

				// Swaps 0 and 2 and keeps 1, so 0 becomes 2, 1 stays 1 and 2 becomes 0. Any other
				// value matches no case and is written as 0.
				switch (System.Convert.ToInt32(row["Retention_Action"]))
				{
					case 0:
						storagerPolicyType = 2;
						break;
					case 1:
						storagerPolicyType = 1;
						break;
					case 2:
						storagerPolicyType = 0;
						break;
				}
				// Each row gets its own UPDATE, matched by Pkey.
				StorageDb.ExecuteNonQuery(@"UPDATE imagestream_policy SET Retention_Action = ? WHERE Pkey = ?",
					storagerPolicyType, imageStreamPolicyPkey);	
			}
		}
		#endregion
	}

}
