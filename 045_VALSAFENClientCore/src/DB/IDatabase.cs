/*
 * Database access contracts. IDatabase runs SQL text or IDbCommand objects with positional
 * parameter arrays. It returns DatabaseRow results as a collection, a single row, an enumerable or
 * a typed scalar, and offers count and schema helpers. IDatabaseAdapter holds the
 * provider-specific parts: opening connections, building parameters, schema checks and the query
 * text for a table's row id.
 */
using DorbeVex.Common.DB;
using Operations.Logger;
using System.Collections.Generic;
using System.Data;
using static System.Guard;

namespace VALSAFEN.Client.Core.DB
{
    public interface IDatabase
    {
        T GetRowID<T>(string tableName);

        IDbConnection NewConnection();

        /// <summary>
        /// Counts rows of a table, optionally restricted to one primary-key value.
        /// </summary>
        long ExecuteCount(string tableName, string pkName, object pkValue);

        long ExecuteCount(string tableName);

        int ExecuteNonQuery(string sql, params object[] parameters);

        int ExecuteNonQuery(IDbCommand commandObject, params object[] parameters);

        int ExecuteNonQuery(string[] sqlStrings);

        IReadOnlyCollection<DatabaseRow> ExecuteQuery(string sql, params object[] parameters);

        DatabaseRow ExecuteQueryOne(string sql, params object[] parameters);

        DatabaseRow ExecuteOne(IDbCommand command, params object[] parameters);

        /// <summary>
        /// Fetches a single row by primary-key column name and value.
        /// </summary>
        DatabaseRow ExecuteOne(string tableName, string pkName, object pkValue);

        IEnumerable<DatabaseRow> ExecuteReader(string sql, params object[] parameters);

        IEnumerable<DatabaseRow> ExecuteReader(IDbCommand command, params object[] parameters);

        T ExecuteScalar<T>(string sql, params object[] parameters);

        T ExecuteScalar<T>(IDbCommand cmd, params object[] parameters);

        bool ColumnExists(string tableName, string columnName);

        bool TableExists(string tableName);

        void AddParameterWithName(IDbCommand command, string parameterName, object parameter);

        void SetParameters(IDbCommand command, params object[] parameters);

        ILog Log { get; set; }

        IReadOnlyCollection<DatabaseRow> ExecuteQuery(IDbCommand command, params object[] parameters);
    }

    public interface IDatabaseAdapter
    {
        /// <summary>
        /// Opens connection. It's the caller's responsibility to close and dispose it.
        /// </summary>
        IDbConnection NewConnection();

        /// <summary>
        /// Parameter builds an unnamed parameter; ParameterWithName builds a named one.
        /// </summary>
        IDataParameter Parameter(object value);

        IDataParameter ParameterWithName(string parameterName, object value);

        bool ColumnExists(string tableName, string columnName);

        bool TableExists(string tableName);

        /// <summary>
        /// Returns query text, not a value, unlike IDatabase.GetRowID, which returns a typed result
        /// for a table.
        /// </summary>
        string RowIDQuery(string tableName);
    }
}
