using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DorbeVex.Common.DB;
using Operations.Logger;

namespace VALSAFEN.Client.Core.DB
{
    /// <summary>
    ///   Convenience class for executing sql against a database.
    /// </summary>
    public class Database : IDatabase
    {
        private readonly IDatabaseAdapter m_Adapter;

        /// <summary>
        ///   Initializes a new instance of the <see cref="Database" /> class.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        public Database(IDatabaseAdapter adapter)
        {
            if (adapter == null) { throw new ArgumentNullException("adapter"); }
            m_Adapter = adapter;
        }

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        public ILog Log
        {
            // The logger is static, so setting it on any instance changes it for every Database.
            // The setter turns null into a NullLogger, so the catch blocks always have a logger.
            get { return s_Log; }
            set { s_Log = value ?? new NullLogger(); }
        }

        private static ILog s_Log = new NullLogger();

        /// <summary>
        ///   Convenience method for executing SQL against a database that returns no rows.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">command</exception>
        public int ExecuteNonQuery(IDbCommand command, params object[] parameters)
        {
            if (command == null) { throw new ArgumentNullException("command"); }

            try
            {
                // Only a non-null array replaces the bound parameters. Calling with no values
                // passes an empty array, which clears them; passing null explicitly keeps the ones
                // already bound.
                if (parameters != null)
                {
                    command.Parameters.Clear();
                    foreach (object parameter in parameters)
                    {
                        command.Parameters.Add(m_Adapter.Parameter(parameter));
                    }
                }

                // This overload never opens the command's connection; the caller has to open it
                // first.
                return command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The SQL and parameter values are logged, then the exception is rethrown with its
                // original stack trace.
                s_Log.Error(ex, GetDiagnosticSqlMessage(command.CommandText, parameters));
                throw;
            }
        }

        /// <summary>
        ///   Convenience method for creating database connections without
        ///   resorting to the IDbAdapter interface, which can be hard to use.
        /// </summary>
        /// <returns></returns>
        public IDbConnection NewConnection()
        {
            return m_Adapter.NewConnection();
        }

        /// <summary>
        ///   Executes a SQL query that returns one row.
        ///   The first row is returned, or null if no rows were returned by the SQL statement.
        /// </summary>
        /// <param name="sql">The sql.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public DatabaseRow ExecuteQueryOne(string sql, params object[] parameters)
        {
            // Piggy back on the other "ExecuteOne" method.
            List<DatabaseRow> results = ExecuteQueryInternal(sql, true, parameters);
            // The list holds at most one row, because oneRowOnly stops reading after the first.
            return results.Count > 0 ? results[0] : null;
        }

        /// <summary>
        ///   Executes a SQL query that returns one row.
        ///   The first row is returned, or null if no rows were returned by the SQL statement.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public DatabaseRow ExecuteOne(IDbCommand command, params object[] parameters)
        {
            // Piggy back on the other "ExecuteOne" method.
            List<DatabaseRow> results = ExecuteQueryInternal(command, true, parameters);
            // Uses the command's own connection. It is opened if closed and is left open and
            // undisposed for the caller.
            return results.Count > 0 ? results[0] : null;
        }

        /// <summary>
        ///   Executes a SQL query that returns one row.
        ///   The first row is returned, or null if no rows were returned by the SQL statement.
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="pkName">Name of primary key column.</param>
        /// <param name="pkValue">Primary key of row.</param>
        /// <returns>Row or null if no rows were returned.</returns>
        public DatabaseRow ExecuteOne(string tableName, string pkName, object pkValue)
        {
            // Table and column names go into the SQL text as given; only pkValue is bound.
            // ("device", "device_uid", id) gives "select * from device where device_uid = ?".
            var sql = string.Format("select * from {0} where {1} = ?", tableName, pkName);

            // Piggy back on the other "ExecuteOne" method.
            List<DatabaseRow> results = ExecuteQueryInternal(sql, true, new object[] { pkValue });
            return results.Count > 0 ? results[0] : null;
        }

        /// <summary>
        /// Returns the number of rows in a table with the matching pk column and value.
        /// It is safe to replace the pkName and pkValue with "1","1" to get a count.
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="pkName">Name of primary key column.</param>
        /// <param name="pkValue">Primary key of row.</param>
        /// <returns>Number of rows in the table.</returns>
        public long ExecuteCount(string tableName, string pkName, object pkValue)
        {
            // With SQLite, count(*) comes back as Int64, which CastTo unboxes straight to long.
            var sql = string.Format("select count(*) from {0} where {1} = ?", tableName, pkName);
            return ExecuteScalar<long>(sql, pkValue);
        }

        /// <summary>
        /// Returns the number of rows in a table.
        /// </summary>
        public long ExecuteCount(string tableName)
        {
            var sql = string.Format("select count(*) from {0}", tableName);
            return ExecuteScalar<long>(sql);
        }

        /// <summary>
        /// Gets the row ID.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public T GetRowID<T>(string tableName)
        {
            // The query text comes from the adapter. A null or DBNull result gives default(T).
            return ExecuteScalar<T>(m_Adapter.RowIDQuery(tableName));
        }

        /// <summary>
        ///   Executes a SQL command on the command's connection (opened if closed) and returns
        ///   all rows in a list.
        /// </summary>
        public IReadOnlyCollection<DatabaseRow> ExecuteQuery(IDbCommand command, params object[] parameters)
        {
            if (command == null) { throw new ArgumentNullException("command"); }
            return ExecuteQueryInternal(command, false, parameters);
        }

        /// <summary>
        ///   Replaces the command's parameters with the given values, bound positionally in order.
        /// </summary>
        public void SetParameters(IDbCommand command, params object[] parameters)
        {
            if (command == null) { throw new ArgumentNullException("command"); }

            command.Parameters.Clear();
            if (parameters != null)
            {
                foreach (object parameter in parameters)
                {
                    command.Parameters.Add(m_Adapter.Parameter(parameter));
                }
            }
        }

        /// <summary>
        ///   Adds a named parameter to the command, keeping those already bound.
        /// </summary>
        public void AddParameterWithName(IDbCommand command, string parameterName, object parameter)
        {
            if (command == null) { throw new ArgumentNullException("command"); }
            command.Parameters.Add(m_Adapter.ParameterWithName(parameterName, parameter));
        }

        /// <summary>
        /// Does the table exist.
        /// </summary>
        public bool TableExists(string tableName)
        {
            return m_Adapter.TableExists(tableName);
        }

        /// <summary>
        /// Does the column exist.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public bool ColumnExists(string tableName, string columnName)
        {
            return m_Adapter.ColumnExists(tableName, columnName);
        }

        /// <summary>
        ///   Executes each SQL statement on a single connection that is kept open
        ///   for all statements. A statement that fails is logged and skipped.
        ///   Returns the result of the last statement that succeeded.
        /// </summary>
        /// <param name="sqlStrings">The SQL strings.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string[] sqlStrings)
        {
            // Stays 0 when the array is empty or every statement fails.
            int result = 0;
            //Open a connection that is kept open for all statements.
            using (IDbConnection connection = NewConnection())
            {
                // One open connection serves every statement in order. A failing statement does
                // not stop the ones after it.
                connection.Open();
                foreach (var statement in sqlStrings)
                {
                    try
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = statement;
                            result = command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and swallowed. The return value does not show which
                        // statements failed.
                        s_Log.Error(ex,"Database.ExecuteNonQuery() threw an exception while executing the statement {0}", statement);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Convenience method for executing SQL against a database that returns no rows.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="parameters">SQL query parameters.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, params object[] parameters)
        {
            try
            {
                // The connection is opened in "ExecuteNonQuery" after the parameters are
                // set. For safety the parameters are set before the connection is opened
                // just in case setting the parameters throws an exception. If they do, 
                // then we don't want to leave the connection open.
                using (IDbConnection connection = NewConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    if (parameters != null)
                    {
                        foreach (object parameter in parameters)
                        {
                            command.Parameters.Add(m_Adapter.Parameter(parameter));
                        }
                    }

                    connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                s_Log.Error(ex, GetDiagnosticSqlMessage(sql, parameters));
                throw;
            }
        }


        /// <summary>
        ///   Executes an SQL query. Results are returned in a list.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public IReadOnlyCollection<DatabaseRow> ExecuteQuery(string sql, params object[] parameters)
        {
            // Every row is read into memory and the connection is closed before this returns,
            // unlike ExecuteReader.
            return ExecuteQueryInternal(sql, false, parameters);
        }

        /// <summary>
        ///   Execute a SQL query and return a data reader.
        ///   Any parameters you want to pass to the sql query are automatically casted to the
        ///   native DB data type of the current Db connection.
        ///   IMPORTANT: Some providers does not support multiple query executions on a single connection. 
        ///              This results in a InvalidOperationException, but others may silently fail and
        ///              thus produce undefined behaviour. Therefore make sure you are finished with the IEnumerable
        ///              before executing another query on the same Database object.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        public IEnumerable<DatabaseRow> ExecuteReader(IDbCommand command, params object[] parameters)
        {
            // This is an iterator. The null check, parameter binding and query run only when
            // enumeration starts, not when the method is called.
            if (command == null) { throw new ArgumentNullException("command"); }

            if (parameters != null)
            {
                command.Parameters.Clear();
                foreach (object parameter in parameters)
                {
                    command.Parameters.Add(m_Adapter.Parameter(parameter));
                }
            }

            // The command's connection has to be open already. The reader is disposed when
            // enumeration ends or the enumerator is disposed.
            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader == null) { yield break; }

                while (reader.Read())
                {
                    // Names are compared ignoring case. A result with two columns of the same
                    // name, such as two "id" columns from a join, makes Add throw
                    // ArgumentException.
                    var fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader[i];
                        string columnName = reader.GetName(i);
                        fields.Add(columnName, value);
                    }
                    yield return new DatabaseRow(fields);
                }
            }
        }

        /// <summary>
        ///   Executes a SQL query that returns one row and one column as scalar and converts the value if needed.
        /// </summary>
        /// <param name="sql">The sql.</param>
        /// <param name="parameters">The parameters.</param>
        public T ExecuteScalar<T>(string sql, params object[] parameters)
        {
            // Parameters are bound outside the try, so a binding error is not logged here.
            using (IDbConnection connection = NewConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (parameters != null)
                {
                    foreach (object parameter in parameters)
                    {
                        command.Parameters.Add(m_Adapter.Parameter(parameter));
                    }
                }
                try
                {
                    connection.Open();
                    // A query with no rows yields null, which CastTo turns into default(T), e.g. 0
                    // for long.
                    return DatabaseRow.CastTo<T>(command.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    s_Log.Error(ex, GetDiagnosticSqlMessage(sql, parameters));
                    throw;
                }
            }
        }

        /// <summary>
        ///   Executes a SQL query that returns one column.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="parameters">The parameters sent in the query.</param>
        /// <returns></returns>
        public T ExecuteScalar<T>(IDbCommand command, params object[] parameters)
        {
            if (command == null) { throw new ArgumentNullException("command"); }
            try
            {
                // Unlike ExecuteNonQuery(IDbCommand, ...), parameters are cleared even when null
                // is passed.
                command.Parameters.Clear();
                if (parameters != null)
                {
                    foreach (object parameter in parameters)
                    {
                        command.Parameters.Add(m_Adapter.Parameter(parameter));
                    }
                }

                // The command's connection is not opened here; it has to be open.
                return DatabaseRow.CastTo<T>(command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                s_Log.Error(ex, GetDiagnosticSqlMessage(command.CommandText, parameters));
                throw;
            }
        }

        /// <summary>
        ///   Executes a SQL query that returns multiple rows.
        ///   Any parameters you want to pass to the sql query are automatically casted to the
        ///   native DB data type of the current Db connection.
        ///   IMPORTANT: Some providers does not support multiple query executions on a single connection. 
        ///              This results in a InvalidOperationException, but others may silently fail and
        ///              thus produce undefined behaviour. Therefore make sure you are finished with the IEnumerable
        ///              before executing another query on the same Database object.
        /// </summary>
        /// <param name="sql">The sql.</param>
        /// <param name="parameters">The parameters.</param>
        public IEnumerable<DatabaseRow> ExecuteReader(string sql, params object[] parameters)
        {
            // The connection and command live as long as the enumeration. They are disposed only
            // when it finishes or the enumerator is disposed.
            using (IDbConnection connection = NewConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (parameters != null)
                {
                    foreach (object parameter in parameters)
                    {
                        command.Parameters.Add(m_Adapter.Parameter(parameter));
                    }
                }

                connection.Open();
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader == null) { yield break; }

                    while (reader.Read())
                    {
                        var fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object value = reader[i];
                            string columnName = reader.GetName(i);
                            fields.Add(columnName, value);
                        }
                        yield return new DatabaseRow(fields);
                    }
                }
            }
        }
		
        #region Helpers
		
        /// <summary>
        /// Owns the connection and command. Both are disposed before returning, so all rows are
        /// read first.
        /// </summary>
        private List<DatabaseRow> ExecuteQueryInternal(string sql, bool oneRowOnly, object[] parameters)
        {
            try
            {
                using (IDbConnection connection = NewConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return ExecuteQueryInternal(command, oneRowOnly, parameters);
                }
            }
            catch (Exception ex)
            {
                s_Log.Error(ex, GetDiagnosticSqlMessage(sql, parameters));
                throw;
            }
        }

        private List<DatabaseRow> ExecuteQueryInternal(IDbCommand command, bool oneRowOnly, object[] parameters)
        {
            try
            {
                // Always cleared, so a reused command never keeps parameters from an earlier call.
                command.Parameters.Clear();
                if (parameters != null)
                {
                    foreach (object parameter in parameters)
                    {
                        command.Parameters.Add(m_Adapter.Parameter(parameter));
                    }
                }

                var results = new List<DatabaseRow>();

                // Opens only when needed. A caller's already open connection is reused and left
                // open.
                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                using (IDataReader reader = command.ExecuteReader())
                {
                    if(reader == null) { return results; }

                    while (reader.Read())
                    {
                        var fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object value = reader[i];

                            string columnName = reader.GetName(i);

                            fields.Add(columnName, value);
                        }
                        results.Add(new DatabaseRow(fields));

                        // Returning here disposes the reader without reading the remaining rows.
                        if (oneRowOnly)
                        {
                            return results;
                        }
                    }
                }
                return results;
            }
            catch (Exception ex)
            {
                s_Log.Error(ex, GetDiagnosticSqlMessage(command.CommandText, parameters));
                throw;
            }
        }
        /// <summary>
        /// Example: "select * from t where id = ?" with { 5, null } gives "The following SQL
        /// failed: 'select * from t where id = ?', parameter='Int32', value='5', parameter='null'".
        /// </summary>
        private static string GetDiagnosticSqlMessage(string sql, object[] parameters)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("The following SQL failed: '{0}'", sql);
            if (parameters == null || parameters.Length == 0)
            {
                sb.Append(" with no sql parameters.");
                return sb.ToString();
            }

            foreach (var p in parameters)
            {
                if (p == null)
                {
                    sb.Append(", parameter='null'");
                    continue;
                }

                sb.AppendFormat(", parameter='{0}', value='{1}'", p.GetType().Name, p);
            }

            return sb.ToString();
        }

        #endregion
    }
}
