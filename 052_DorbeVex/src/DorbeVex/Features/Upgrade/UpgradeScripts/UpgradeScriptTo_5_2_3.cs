/*
 * Below version 5.2.3, recomputes the Hash column of every SvHashes row from its Path. All rows
 * are loaded first, then a prepared UPDATE keyed by Path runs once per row on a separate
 * connection, with a single Commit at the end. Every row sharing a Path receives the same value,
 * and because Hash is the primary key, an update that collides with another row's Hash raises a
 * constraint error that nothing here catches.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.ServiceProcess;

using VALSAFEN.Client.Core.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_2_3 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_2_3(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 2, 3); }
        }

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                const string Query = "select * from SvHashes";

                var Rows = StorageDb.ExecuteQuery(Query);

                using (var Conn = StorageDb.NewConnection())
                using (var Cmd = Conn.CreateCommand())
                {
                    Cmd.CommandText = @"UPDATE SvHashes SET Hash = ? WHERE Path = ?";
                    Conn.Open();
                    Cmd.Prepare();
                    using (var Trsn = Conn.BeginTransaction())
                    {
                        foreach (var Row in Rows)
                        {
                            string path = Row["Path"].ToString();
                            StorageDb.ExecuteNonQuery(Cmd, Hash(path), path);
                        }

                        Trsn.Commit();
                    }
                }
            }
        }
    }
}
