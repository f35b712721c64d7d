/*
 * Queues files for processing by adding rows to tbl_liveBackupFilesToBeProcessed in the
 * dbConfig.mdb Access database under the application path, for one file or a collection of files
 * belonging to a login. A file is queued only after the login has been found in tbl_config; its
 * dLastprotecdate and dModDate values are copied from a matching tbl_protect row when one exists.
 * New rows are stored with bIsProsessed set to false. The other methods write the queued file
 * names for a login to a dated log file and report whether the queue table holds any rows. Each
 * method opens its own connection, so calls share no state except the database file.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.IO;
using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Has only static methods, and each one builds its own connection string and connection.
    /// </summary>
    public sealed class LiveProtect
    {

        #region Methods

        #region public static void WriteFileIntoLiveBackup(string fileName, string login)

        /// <summary>
        /// Gets the account id for the login, then looks up the file in tbl_protect and inserts one
        /// queue row. Database errors are logged and do not reach the caller.
        /// </summary>
        public static void WriteFileIntoLiveBackup(string fileName, string login)
        {
            // Placeholder {0} fills several Jet options with an empty string, and {1} is the path
            // to dbConfig.mdb.
            string connStr = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source={1};Mode=Share Deny None;Extended Properties={0};Jet OLEDB:System database={0};Jet OLEDB:Registry Path={0};Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1;Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False",
                    "", VALSAFENTools.Services.VALSAFENApplicationPath + @"\dbConfig.mdb");

            OleDbConnection conn = new OleDbConnection(connStr);
            OleDbCommand cmd = new OleDbCommand("select id_account from tbl_config where tUsername = ?", conn);


            try
            {
                // OleDb binds each ? placeholder by position, not by parameter name, so every Add
                // must follow the order of the placeholders in the SQL.
                cmd.Parameters.Add(new OleDbParameter("@login", login));
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                // A null result means tbl_config has no row for this login. The method then
                // returns without inserting or logging anything, and the finally block closes the
                // connection.
                if (cmd.ExecuteScalar() == null)
                    return;
                // Runs the same lookup a second time and converts that result to the account id.
                int id = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.Parameters.Clear();
                cmd = new OleDbCommand("select dLastprotecdate, dModDate, tUsername from tbl_protect where tUsername = ? and tFname = ?", conn);
                cmd.Parameters.Add(new OleDbParameter("@login", login));
                cmd.Parameters.Add(new OleDbParameter("@file", fileName));
                var dap = new OleDbDataAdapter(cmd);
                var dt = new DataTable();
                // Because the connection is already open, Fill uses it as it is, and the insert
                // below can run on it.
                dap.Fill(dt);


                // With no tbl_protect row, the two date columns are left out of the insert.
                if (dt.Rows == null || dt.Rows.Count == 0)
                {
                    cmd = new OleDbCommand("insert into tbl_liveBackupFilesToBeProcessed (tUsername, tFilename, id_account, bIsProsessed) values (?, ?, ?, ?)", conn);
                    cmd.Parameters.Add(new OleDbParameter("@login", login));
                    cmd.Parameters.Add(new OleDbParameter("@file", fileName));
                    cmd.Parameters.Add(new OleDbParameter("@id", id));
                    cmd.Parameters.Add(new OleDbParameter("@procesed", false));

                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    cmd.ExecuteNonQuery();

                    // Closing here means the check in the finally block finds the connection
                    // already closed.
                    if (conn.State == ConnectionState.Open) conn.Close();
                    SysLog.Trace(SysLog.Type.General, string.Format("File has been written: {0}", fileName));
                }
                else
                {
                    // When several tbl_protect rows match, only the first one is used. A null date
                    // falls back to today's date.
                    var date = dt.Rows[0][0] != DBNull.Value
                            ? Convert.ToDateTime(dt.Rows[0][0])
                                  : DateTime.Now.Date;
                    var modDate = dt.Rows[0][1] != DBNull.Value
                                      ? Convert.ToDateTime(dt.Rows[0][1])
                                      : DateTime.Now.Date;

                    cmd = new OleDbCommand("insert into tbl_liveBackupFilesToBeProcessed (tUsername, tFilename, id_account, bIsProsessed, dLastprotecdate, dModDate) values (?, ?, ?, ?, ?, ?)", conn);
                    cmd.Parameters.Add(new OleDbParameter("@login", login));
                    cmd.Parameters.Add(new OleDbParameter("@file", fileName));
                    cmd.Parameters.Add(new OleDbParameter("@id", id));
                    cmd.Parameters.Add(new OleDbParameter("@procesed", false));
                    // .Date drops the time of day, so a stored value of 14:30 is written as
                    // midnight of the same day.
                    cmd.Parameters.Add(new OleDbParameter("@dLastprotecdate", date.Date));
                    cmd.Parameters.Add(new OleDbParameter("@dModDate", modDate.Date));
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    cmd.ExecuteNonQuery();
                    SysLog.Trace(SysLog.Type.General, string.Format("File has been written: {0}", fileName));
                }
            }

            catch (Exception ex)
            {
                // The exception is logged together with the file name and login, and it is not
                // rethrown, so the caller cannot tell whether the row was inserted.
                SysLog.LogError(ex, string.Format("LiveProtect.WriteFileIntoLiveBackup({0}, {1})", fileName, login));
            }

            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }

        #endregion

        #region public static void WriteFileIntoLiveBackup(StringCollection fileNames, string login)

        /// <summary>
        /// Applies the single-file steps to each name in fileNames over one shared connection.
        /// There is no transaction, so rows inserted before a stop stay in the table.
        /// </summary>
        public static void WriteFileIntoLiveBackup(StringCollection fileNames, string login)
        {
            string connStr = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source={1};Mode=Share Deny None;Extended Properties={0};Jet OLEDB:System database={0};Jet OLEDB:Registry Path={0};Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1;Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False",
                    "", VALSAFENTools.Services.VALSAFENApplicationPath + @"\dbConfig.mdb");

            OleDbConnection conn = new OleDbConnection(connStr);

            try
            {
                // An empty collection inserts nothing, and the method only creates the connection
                // and runs its close check.
                foreach (var fileName in fileNames)
                {
                    SysLog.Trace(SysLog.Type.General, string.Format("Current file from StringCollection: {0}", fileName));
                    // The account lookup is repeated for every file even though the login does not
                    // change.
                    OleDbCommand cmd = new OleDbCommand("select id_account from tbl_config where tUsername = ?", conn);
                    cmd.Parameters.Add(new OleDbParameter("@login", login));
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    // This return ends the whole method, not just this file, so the remaining
                    // names are skipped. Files already processed keep their rows.
                    if (cmd.ExecuteScalar() == null)
                        return;
                    int id = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.Parameters.Clear();
                    cmd = new OleDbCommand("select dLastprotecdate, dModDate, tUsername from tbl_protect where tUsername = ? and tFname = ?", conn);
                    cmd.Parameters.Add(new OleDbParameter("@login", login));
                    cmd.Parameters.Add(new OleDbParameter("@file", fileName));
                    var dap = new OleDbDataAdapter(cmd);
                    var dt = new DataTable();
                    dap.Fill(dt);


                    if (dt.Rows == null || dt.Rows.Count == 0)
                    {
                        cmd = new OleDbCommand("insert into tbl_liveBackupFilesToBeProcessed (tUsername, tFilename, id_account, bIsProsessed) values (?, ?, ?, ?)", conn);
                        cmd.Parameters.Add(new OleDbParameter("@login", login));
                        cmd.Parameters.Add(new OleDbParameter("@file", fileName));
                        cmd.Parameters.Add(new OleDbParameter("@id", id));
                        cmd.Parameters.Add(new OleDbParameter("@procesed", false));

                        if (conn.State == ConnectionState.Closed)
                            conn.Open();
                        cmd.ExecuteNonQuery();

                        // The connection is closed partway through the loop. The state check
                        // before the next lookup opens it again.
                        if (conn.State == ConnectionState.Open) conn.Close();
                        SysLog.Trace(SysLog.Type.General, string.Format("File from StringCollection has been written: {0}", fileName));
                    }
                    else
                    {
                        var date = dt.Rows[0][0] != DBNull.Value
                                       ? Convert.ToDateTime(dt.Rows[0][0])
                                       : DateTime.Now.Date;
                        var modDate = dt.Rows[0][1] != DBNull.Value
                                          ? Convert.ToDateTime(dt.Rows[0][1])
                                          : DateTime.Now.Date;

                        cmd = new OleDbCommand("insert into tbl_liveBackupFilesToBeProcessed (tUsername, tFilename, id_account, bIsProsessed, dLastprotecdate, dModDate) values (?, ?, ?, ?, ?, ?)", conn);
                        cmd.Parameters.Add(new OleDbParameter("@login", login));
                        cmd.Parameters.Add(new OleDbParameter("@file", fileName));
                        cmd.Parameters.Add(new OleDbParameter("@id", id));
                        cmd.Parameters.Add(new OleDbParameter("@procesed", false));
                        cmd.Parameters.Add(new OleDbParameter("@dLastprotecdate", date.Date));
                        cmd.Parameters.Add(new OleDbParameter("@dModDate", modDate.Date));
                        if (conn.State == ConnectionState.Closed)
                            conn.Open();
                        cmd.ExecuteNonQuery();
                        SysLog.Trace(SysLog.Type.General, string.Format("File from StringCollection has been written: {0}", fileName));
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception stops the loop at the current file and is logged without naming
                // that file.
                SysLog.LogError(ex, "Error writing files list into LiveProtect.WriteFileIntoLiveBackup(...)");
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }

        #endregion

        #region public static void ExportDataFromtbl_liveBackupFilesToBeProcessed(string Login)

        /// <summary>
        /// Appends the tFilename values queued for the login to a daily log file, with a timestamp
        /// line before them. It has no try block, so query and file errors reach the caller.
        /// </summary>
        public static void ExportDataFromtbl_liveBackupFilesToBeProcessed(string Login)
        {
            string sql = "select tFilename from tbl_liveBackupFilesToBeProcessed where tUsername = ?";
            DataTable data = DBManager.GetDataTableWithParameters(sql, Login);
            // For a login of user1, the file is Logs\tbl_liveBackupFilesToBeProcessed_user1_
            // followed by the day, month and year joined with underscores and .log. Calls on the
            // same day go to the same file.
            string fileName = VALSAFENTools.Services.VALSAFENApplicationPath + "\\Logs\\tbl_liveBackupFilesToBeProcessed_" + Login + "_" + DateTime.Now.ToString("dd_MM_yyyy") + ".log";
            // The true argument appends to an existing file instead of overwriting it.
            StreamWriter sw = new StreamWriter(fileName, true);
            sw.WriteLine(DateTime.Now.ToLongTimeString() + "------------------------------------");
            foreach (DataRow dr in data.Rows)
            {
                sw.WriteLine(dr["tFilename"]);
            }
            // Close flushes the buffered lines to disk. If WriteLine throws first, the writer is
            // not closed.
            sw.Close();
        }

        #endregion

        #region public static bool LiveBackupFilesExists()

        /// <summary>
        /// Counts every row in the queue table, whatever its login or bIsProsessed value.
        /// </summary>
        public static bool LiveBackupFilesExists()
        {
            string connStr = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source={1};Mode=Share Deny None;Extended Properties={0};Jet OLEDB:System database={0};Jet OLEDB:Registry Path={0};Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1;Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False",
                   "", VALSAFENTools.Services.VALSAFENApplicationPath + @"\dbConfig.mdb");

            OleDbConnection conn = new OleDbConnection(connStr);
            OleDbCommand cmd = new OleDbCommand("select count(*) from tbl_liveBackupFilesToBeProcessed", conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            int count = Convert.ToInt32(cmd.ExecuteScalar());
            if (conn.State == ConnectionState.Open) conn.Close();
            // Returns true when at least one row exists. An exception thrown while the connection
            // is open leaves it unclosed.
            if (count > 0)
                return true;
            return false;
        }

        #endregion
        #endregion
    }
}
