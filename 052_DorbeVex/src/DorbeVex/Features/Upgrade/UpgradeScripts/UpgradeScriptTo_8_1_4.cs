/*
 * Performs the 8.1.4 upgrade step. It reads the pending delete modifications that target the JSON
 * files table from StorageDb and keeps the rows whose file path has the JSON config extension. For
 * each kept row, it sets the file size in the matching JsonFiles row to zero, clears that row's
 * content hash, and then deletes the file from disk. A failure on one row is logged and the loop
 * goes on with the next row.
 */
using System;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_8_1_4 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_8_1_4(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        protected override Version Version => new Version(8, 1, 4);

        protected override void RunImpl()
        {
            var rows = StorageDb.ExecuteQuery(GetPendingRemoveJsonsSql());
            // The extension test is an exact string match against JsonConfigExtWithDot, and
            // ToArray materializes the filtered rows before any update runs.
            foreach (var row in rows.Where(r => Path.GetExtension(r[DatabaseConsts.JsonFilePath].ToString()) == DatabaseConsts.JsonConfigExtWithDot).ToArray())
            {
                try
                {
                    // The database row is updated before the file is deleted, so if the delete
                    // throws, the row stays zeroed and only the error is logged.
                    StorageDb.ExecuteNonQuery(GetRemoveJsonSql((long)row[DatabaseConsts.ID]));
                    System.IO.File.Delete(row[DatabaseConsts.JsonFilePath].ToString());
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                }
            }
        }
        private string GetPendingRemoveJsonsSql()
        {
            return $"SELECT {DatabaseConsts.ID},{DatabaseConsts.JsonFilePath} FROM {DatabaseConsts.PendingDatabaseModifications} WHERE {DatabaseConsts.TableToModify}='{DatabaseConsts.JsonFiles}' AND {DatabaseConsts.Modification}='{PendingModifications.Delete}'";
        }

        private string GetRemoveJsonSql(long id)
        {
            // The id is embedded as a quoted literal.
            string sql = $"UPDATE {DatabaseConsts.JsonFiles} SET {DatabaseConsts.FileSize}='0',{DatabaseConsts.ContentHash}=''  WHERE {DatabaseConsts.ID} = '{id}'";
            return sql;
        }
    }
}
