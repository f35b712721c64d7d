/*
 * Resets the Path of every Backup_Selection row to '/' inside one transaction when the storage
 * database is older than 5.13.
 */
using VALSAFEN.SharedEverywhere;


namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_13 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_13(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
        {
        }

        #region implemented abstract members of UpgradeScript

        protected override System.Version Version => new System.Version(5, 13);

        protected override void RunImpl()
        {
            // Two parts: a stored 5.11.1 is below 5.13, because minor 11 < 13.
            if (StorageDbVersion() < Version)
            {
                using (var connection = StorageDb.NewConnection())
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    using (var trans = connection.BeginTransaction())
                    {
                        Program.Log.Debug("Update backup browse path default value");
                        updateHistoryRestoreBrowsePath(command);
                        Program.Log.Debug("................");
                        trans.Commit();
                    }
                }
            }
        }

        private void updateHistoryRestoreBrowsePath(System.Data.IDbCommand command)
        {
            // No WHERE clause, so every row is rewritten, including rows whose Path was already
            // set to something else.
            command.CommandText = "UPDATE Backup_Selection SET Path = '/'";
            StorageDb.ExecuteNonQuery(command);
        }

        #endregion

    }
}
