/*
 * Wraps one tbl_excludedDirList row, an excluded folder of an account, kept as the only row of a
 * private typed DataTable. The constructors either copy a given row or load the row matching the
 * account id and folder name, inserting one when none exists. Save and Delete push pending changes
 * through the adapter built by the loading constructors.
 */
using System;
using System.Data.OleDb;
using static CalnoNo.VALSAFENDatabaseTables;
using CalnoNo.TordeTro;
namespace CalnoNo.TordeTro
{
    public class ExcludedFolder
    {
        private OleDbDataAdapter dAdapter;
        internal tbl_excludedDirListRow row;
        internal tbl_excludedDirListDataTable dataTable = new tbl_excludedDirListDataTable();
        private OleDbConnection connection = DBManager.GetNewConnection();

        /// <summary>
        /// Copies each column value into a row of this object's own table, so later edits leave the
        /// caller's row untouched.
        /// </summary>
        public ExcludedFolder(tbl_excludedDirListRow Row)
        {
            row = dataTable.Newtbl_excludedDirListRow();
            for (int i = 0; i < Row.ItemArray.Length; i++)
                row[i] = Row[i];
            dataTable.Rows.Add(row);
            row = (tbl_excludedDirListRow)dataTable.Rows[0];
        }

        /// <summary>
        /// When a matching row exists, FolderSize is ignored and the stored row is used as it is.
        /// </summary>
        public ExcludedFolder(string FolderName, Account account, long FolderSize)
        {
            dAdapter = new OleDbDataAdapter(string.Format("select * from tbl_excludedDirList where id_account = {0} and tdname = '{1}'", account.id, Global.QuotedString(FolderName)), connection);
            if (connection.State == System.Data.ConnectionState.Closed) connection.Open();
            dAdapter.Fill(dataTable);
            if (dataTable.Rows.Count > 0)
                row = (tbl_excludedDirListRow)dataTable.Rows[0];
            else
            {
                row = dataTable.Newtbl_excludedDirListRow();
                dataTable.Rows.Add(row);
                row = (tbl_excludedDirListRow)dataTable.Rows[0];

                // foldersize is an int column, so sizes above int.MaxValue (2,147,483,647) do not
                // fit.
                row.foldersize = (int)FolderSize;
                row.tdname = FolderName;
                row.id_account = (int)account.id;
                row.tuname = account.Login;

                dAdapter.Update(dataTable);
                // Marks the inserted row unchanged, so a later Save does not insert it a second
                // time.
                row.AcceptChanges();
            }
            connection.Close();
        }

        /// <summary>
        /// Works like the constructor above, but a new row gets foldersize -1 and is read back from
        /// the database after the insert.
        /// </summary>
        public ExcludedFolder(string FolderName, Account account)
        {
            dAdapter = new OleDbDataAdapter(string.Format("select * from tbl_excludedDirList where id_account = {0} and tdname = '{1}'", account.id, Global.QuotedString(FolderName)), connection);
            if (connection.State == System.Data.ConnectionState.Closed) connection.Open();
            dAdapter.Fill(dataTable);
            if (dataTable.Rows.Count > 0)
                row = (tbl_excludedDirListRow)dataTable.Rows[0];
            else
            {
                row = dataTable.Newtbl_excludedDirListRow();
                dataTable.Rows.Add(row);
                row = (tbl_excludedDirListRow)dataTable.Rows[0];

                row.foldersize = -1;
                row.tdname = FolderName;
                row.id_account = (int)account.id;
                row.tuname = account.Login;

                dAdapter.Update(dataTable);

                // Emptying the table first leaves the refilled database row at Rows[0].
                dataTable.Rows.Clear(); dataTable.Clear();
                dAdapter.Fill(dataTable);
                row = (tbl_excludedDirListRow)dataTable.Rows[0];
            }
            connection.Close();

        }

        public string FolderName
        {
            get { return row.tdname; }
        }

        public long FolderSize
        {
            get { return row.foldersize; }
            set { row.foldersize = (int)value; }
        }

        /// <summary>
        /// A failed update is logged and thrown to the caller; the changes stay pending.
        /// </summary>
        public void Save()
        {
            try
            {
                dAdapter.Update(dataTable);
                // AcceptChanges runs only after a successful Update, so each edit is sent once.
                dataTable.AcceptChanges(); row.AcceptChanges();
            }
            catch(Exception e)
            {
                System.SysLog.LogError(e, "Error doing too many things at ExcludedFolder.Save()");
                throw;
            }
            
        }

        public void Delete()
        {
            // After AcceptChanges the deleted row leaves the table, and reading its fields
            // afterwards throws.
            row.Delete();
            dAdapter.Update(dataTable);
            dataTable.AcceptChanges();
        }
    }
}
