/*
 * Deletes the "lastvolumes" file on every run. Below version 5.3, it then applies the ProperRemove
 * entries to each backup's version database and empties ProperRemove, then drops that table.
 * UpgradeFileVersioningDb must run before UpgradeSettings, because it reads ProperRemove and
 * UpgradeSettings drops it.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using VALSAFEN.Client.Core.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_3 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_3(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 3); }
        }

        protected override void RunImpl()
        {
            File.Delete(Path.Combine(CommonApplicationDataFolder, "lastvolumes"));

            if (StorageDbVersion() < Version)
            {
                UpgradeFileVersioningDb();
                UpgradeSettings();
            }
        }

        private void UpgradeFileVersioningDb()
        {
            // Get all backups
            var Databases = StorageDb.ExecuteQuery("select * from Backup").Select(e => e["Path"].ToString())
                .ToDictionary(e => Hash(e), e => NewSqliteDatabase(Path.Combine(CommonApplicationDataFolder, string.Format("{0}.version.db", Hash(e))), "VersionDb.{0}"));

            foreach (var DbKey in Databases.Keys.ToArray())
            {
                VALSAFEN.Client.Core.DB.IDatabase Db = Databases[DbKey];

                using (var Conn = Db.NewConnection())
                using (var Cmd = Conn.CreateCommand())
                {
                    Cmd.CommandText = @"DELETE FROM SVFile WHERE SourcePath = ?";
                    Conn.Open();
                    Cmd.Prepare();
                    using (var Trsn = Conn.BeginTransaction())
                    {
                        // ProperRemove rows are selected by Id equal to the backup's key, so each
                        // version database only sees entries filed under its own key.
                        foreach (var Row in StorageDb.ExecuteReader("SELECT Key, Value FROM ProperRemove WHERE Id = ?", DbKey))
                        {
                            Db.ExecuteNonQuery(Cmd, Row["Key"], Row["Value"]);
                        }

                        Trsn.Commit();
                    }
                }
            }

            // ProperRemove is cleared only after every version database was visited. VACUUM then
            // rebuilds the storage database file to reclaim the freed pages.
            StorageDb.ExecuteNonQuery("DELETE FROM ProperRemove");
            StorageDb.ExecuteNonQuery("VACUUM");
        }

        private void UpgradeSettings()
        {
            StorageDb.ExecuteNonQuery("DROP TABLE IF EXISTS ProperRemove");
        }
    }
}
