/*
 * Upgrade to 5.8 of the storage database, skipped when it already reports 5.8 or later. It drops
 * the Resume table if present, then updates ClientInfo.LastServerListCheck through a
 * named-parameter statement and logs the affected row count.
 */
using System;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    /// <summary>
    /// сбрасываем резюмы
    /// </summary>
    internal class UpgradeScriptTo_5_8 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_8(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        protected override Version Version => new Version(5, 8);


        protected override void RunImpl()
        {
            if (StorageDbVersion() >= Version)
            {
                return;
            }

            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_8)}: drop old resumes");

            // IF EXISTS lets this succeed on a database that never had the table.
            StorageDb.ExecuteNonQuery(@"DROP TABLE IF EXISTS Resume", new object[] { });

            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_8)}: clear ClientInfo.LastServerListCheck");

            int result = ExecuteNonQueryNamed(
                @"UPDATE ClientInfo SET LastServerListCheck = $LastServerListCheck WHERE IdClient = $IdClient ;",
                new object[]
                {
                    string.Empty,
                    true
                });

            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_8)}: done with result [{result}]");
        }

    }
}
