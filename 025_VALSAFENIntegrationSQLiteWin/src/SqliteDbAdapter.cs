using System;
using System.Data;
using System.Data.SQLite;

namespace VALSAFEN.Integration.SQLite.Win
{
    public class SqliteDbAdapter : Client.Core.DB.IDatabaseAdapter
    {
        private readonly SQLiteConnectionStringBuilder connectionBuilder;

        public SqliteDbAdapter(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");

            // Pooling lets the many short-lived connections from NewConnection reuse underlying
            // handles, WAL journaling lets readers run while a writer works, and the UTC
            // DateTimeKind makes dates read back as UTC.
            connectionBuilder =
                new SQLiteConnectionStringBuilder
                {
                    DataSource = filePath,
                    Version = 3,
                    PageSize = 4096,
                    CacheSize = 10000,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    Pooling = true,
                    LegacyFormat = false,
                    DefaultTimeout = 500,
                    DateTimeKind = DateTimeKind.Utc
                };
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any embedded quote, so my"tbl becomes
            // "my""tbl" and is read as one identifier; null is treated as empty.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        #region IDatabaseAdapter

        public IDbConnection NewConnection()
        {
            // The caller must open and dispose the connection.
            return new SQLiteConnection(connectionBuilder.ToString());
        }

        public IDataParameter Parameter(object value)
        {
            return new SQLiteParameter() { Value = value };
        }

        public IDataParameter ParameterWithName(string parameterName, object value)
        {
            return new SQLiteParameter()
                {
                    ParameterName = parameterName,
                    Value = value,
                };
        }

        public bool ColumnExists(string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");
            if (string.IsNullOrEmpty(columnName))
                throw new ArgumentNullException("columnName");

            using (IDbConnection conn = NewConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = string.Format("PRAGMA table_info({0})", QuoteIdentifier(tableName));

                    conn.Open();

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The match ignores case, so NAME matches name; returning here still
                            // disposes the reader, command and connection through the using
                            // blocks.
                            if (columnName.Equals(reader["name"].ToString(), StringComparison.OrdinalIgnoreCase))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool TableExists(string tableName)
        {
            using (IDbConnection conn = NewConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = string.Format("PRAGMA table_info({0})", QuoteIdentifier(tableName));

                    conn.Open();

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Any row means the table has at least one column and so exists; a missing
                        // table gives an empty result rather than an error.
                        if (!reader.Read())
                            return false;
                    }
                }
            }

            return true;
        }

        public string RowIDQuery(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");

            // Selects the highest ROWID in the table; on an empty table the query returns no row.
            return string.Format("SELECT ROWID FROM {0} ORDER BY ROWID DESC LIMIT 1", QuoteIdentifier(tableName));
        }

        #endregion
    }
}
