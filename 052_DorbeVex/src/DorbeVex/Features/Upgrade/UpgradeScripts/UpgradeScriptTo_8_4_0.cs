/*
 * Defines the upgrade step for version 8.4.0. When run, it looks up four statements by numeric key
 * and passes them together to the storage database in a single ExecuteNonQuery call.
 */
using System;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_8_4_0 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_8_4_0(UpgradeCommandLine commandLine) : base(commandLine)
        {
        }
        protected override global::System.Version Version
        {
            get
            {
                return new global::System.Version(8, 4, 0);
            }
        }
        protected override void RunImpl()
        {
            StorageDb.ExecuteNonQuery(GetStatements());
        }
        private string[] GetStatements()
        {
            // The statement text comes from StringTable by key rather than being written inline,
            // and the array order is the order handed to StorageDb.
            string[] statements = new string[]{
                StringTable.Get(16944605),
                StringTable.Get(16944501),
                StringTable.Get(16944394),
                StringTable.Get(16944796)
            };
            return statements;
        }
    }
}
