using System;
using System.Data;
using System.Data.OleDb;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// The old client's access to its local Access database, dbConfig.mdb in the application
    /// folder, through the Jet OLE DB provider. Values bind to the "?" placeholders by position.
    /// </summary>
    public sealed class DBManager
    {
        private DBManager() { }

        /// <summary>
        /// A new, closed connection to dbConfig.mdb; the caller opens and disposes it.
        /// </summary>
        public static OleDbConnection GetNewConnection()
        {
            string connStr = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source={0};Mode=Share Deny None",
                VALSAFENTools.Services.VALSAFENApplicationPath + @"\dbConfig.mdb");
            return new OleDbConnection(connStr);
        }

        /// <summary>
        /// The text with the LIKE wildcards of Access ([, % and _) bracketed, so that they match
        /// themselves inside a LIKE pattern.
        /// </summary>
        public static string WrapedLike(string value)
        {
            return value.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        /// <summary>
        /// The rows the query returns, or null when it fails (the failure is logged).
        /// </summary>
        public static DataTable GetDataTableWithParameters(string sql, params object[] values)
        {
            try
            {
                using (OleDbConnection connection = GetNewConnection())
                using (OleDbCommand command = CreateCommand(connection, sql, values))
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    return table;
                }
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Query failed: {0}", sql);
                return null;
            }
        }

        /// <summary>
        /// Runs the statement and returns the number of rows it changed; a failure is thrown.
        /// </summary>
        public static int ExecuteNonQuery(string sql, params object[] values)
        {
            using (OleDbConnection connection = GetNewConnection())
            using (OleDbCommand command = CreateCommand(connection, sql, values))
            {
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a command built by the caller (SQL and parameter objects reused from row to row) on
        /// a new connection, with the parameters' current values.
        /// </summary>
        public static int ExecuteNonQuery(OleDbCommand command, params OleDbParameter[] parameters)
        {
            using (OleDbConnection connection = GetNewConnection())
            {
                command.Connection = connection;
                command.Parameters.Clear();
                command.Parameters.AddRange(parameters);
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        private static OleDbCommand CreateCommand(OleDbConnection connection, string sql, object[] values)
        {
            OleDbCommand command = new OleDbCommand(sql, connection);
            foreach (object value in values)
                command.Parameters.AddWithValue("?", value ?? DBNull.Value);
            return command;
        }
    }
}
