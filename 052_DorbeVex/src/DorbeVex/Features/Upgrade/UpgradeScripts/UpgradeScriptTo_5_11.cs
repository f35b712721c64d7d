/*
 * Encrypts the plain-text repository passphrases in Backup_Location_Info in place when the storage
 * database is older than 5.11.1. Rows are read first, and then each non-empty passphrase is
 * overwritten with its StringEncryption.Encrypt result inside one transaction.
 */
using DorbeVex.Features.Upgrade.UpgradeScripts;
using DorbeVex.Common.DB;
using VALSAFEN.SharedEverywhere;


namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_11 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_11(UpgradeCommandLine upgradeCommandLine) : base(upgradeCommandLine)
        { }

        #region implemented abstract members of UpgradeScript

        /// <summary>
        /// Three parts, so a database stored at 5.11 is still below 5.11.1 and gets this step.
        /// </summary>
        protected override System.Version Version => new System.Version(5, 11, 1);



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
                        Program.Log.Debug("Encrypt Repository Passphrase in Backup_Location_Info table");
                        UpdateEncryptBackupLocationInfoPassphrase(command);
                        Program.Log.Debug("................");
                        trans.Commit();
                    }
                }
            }
        }

        private void UpdateEncryptBackupLocationInfoPassphrase(System.Data.IDbCommand command)
        {
            // Read before the transaction begins; the updates then walk this snapshot by Pkey.
            var rows = StorageDb.ExecuteQuery(@"SELECT Pkey, Passphrase FROM Backup_Location_Info");

            command.CommandText = "UPDATE Backup_Location_Info SET Passphrase=? WHERE Pkey=?";

            foreach (var row in rows)
            {
                var passphrase = row.As<string>("Passphrase");
                // Null and empty passphrases are left untouched, so rows without a passphrase do
                // not get an encrypted empty value.
                if (!string.IsNullOrEmpty(passphrase))
                {
                    StorageDb.ExecuteNonQuery(command, StringEncryption.Encrypt(passphrase, null), row.As<string>("Pkey"));
                }
            }
        }

        #endregion
    }
}
