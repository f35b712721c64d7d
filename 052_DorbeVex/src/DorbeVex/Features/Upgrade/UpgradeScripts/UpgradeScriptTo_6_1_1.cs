using System;

using DorbeVex.Common.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_6_1_1 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_6_1_1(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        protected override Version Version => new Version(6, 1, 1);


        protected override void RunImpl()
        {
            if (StorageDbVersion() >= Version)
            {
                return;
            }

            // The column check also gates the ClientInfo reset, so the reset runs only together
            // with adding the column. IdAgent and IdClient are set to the machine name.
            if (!StorageDb.ColumnExists("UpgradeRuleTable", "IdAgent"))
            {
                Program.Log.Debug("ALTER TABLE UpgradeRuleTable ADD IdAgent TEXT NULL");
                StorageDb.ExecuteNonQuery("ALTER TABLE UpgradeRuleTable ADD IdAgent TEXT NULL", new object[] { });
                ExecuteNonQueryNamed(@"UPDATE UpgradeRuleTable SET IdAgent=$IdAgent" , new object[] { Environment.MachineName });
                ExecuteNonQueryNamed(@"UPDATE ClientInfo SET LastServerListCheck=$LastServerListCheck, IdClient=$IdClient", new object[] { "2017-01-01 00:00:00.000", Environment.MachineName });
            }
        }

       
    }
}
