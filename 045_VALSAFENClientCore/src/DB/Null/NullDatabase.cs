using System.Collections.Generic;
using System.Data;
using DorbeVex.Common.DB;
using Operations.Logger;

namespace VALSAFEN.Client.Core.DB.Null
{
    /// <summary>
    /// The database of no account: the factory returns it when no user is signed in. It stores
    /// nothing and reads no rows.
    /// </summary>
    public class NullDatabase : IDatabase
    {
        public ILog Log { get; set; }

        public T GetRowID<T>(string tableName) => default(T);

        public IDbConnection NewConnection() => new NullConnection();

        public long ExecuteCount(string tableName, string pkName, object pkValue) => 0;

        public long ExecuteCount(string tableName) => 0;

        public int ExecuteNonQuery(string sql, params object[] parameters) => 0;

        public int ExecuteNonQuery(IDbCommand command, params object[] parameters) => 0;

        public int ExecuteNonQuery(string[] sqlStrings) => 0;

        public IReadOnlyCollection<DatabaseRow> ExecuteQuery(string sql, params object[] parameters) => new DatabaseRow[0];

        public IReadOnlyCollection<DatabaseRow> ExecuteQuery(IDbCommand command, params object[] parameters) => new DatabaseRow[0];

        public DatabaseRow ExecuteQueryOne(string sql, params object[] parameters) => null;

        public DatabaseRow ExecuteOne(IDbCommand command, params object[] parameters) => null;

        public DatabaseRow ExecuteOne(string tableName, string pkName, object pkValue) => null;

        public IEnumerable<DatabaseRow> ExecuteReader(string sql, params object[] parameters) => new DatabaseRow[0];

        public IEnumerable<DatabaseRow> ExecuteReader(IDbCommand command, params object[] parameters) => new DatabaseRow[0];

        public T ExecuteScalar<T>(string sql, params object[] parameters) => default(T);

        public T ExecuteScalar<T>(IDbCommand cmd, params object[] parameters) => default(T);

        public bool ColumnExists(string tableName, string columnName) => false;

        public bool TableExists(string tableName) => false;

        public void AddParameterWithName(IDbCommand command, string parameterName, object parameter) { }

        public void SetParameters(IDbCommand command, params object[] parameters) { }
    }

    /// <summary>The protect database of no account.</summary>
    public class NullProtectRepositoryDatabase : NullDatabase, IProtectRepositoryDatabase
    {
    }
}
