using VALSAFEN.SharedEverywhere;
using System;
using System.Data;
using System.Data.SQLite;

namespace VALSAFEN.Client.Core.DB
{
    public class SqliteDatabaseAdapter : IDatabaseAdapter
    {
        private readonly string _connectionString;

        public SqliteDatabaseAdapter(string filePath)
        {
            filePath.AgainstNullOrEmpty(nameof(filePath));

            // DateTimeKind=Utc makes the provider create the DateTime values it reads with Kind
            // set to Utc.
            _connectionString = $@"Data Source={filePath};Version=3;DateTimeKind=Utc;";
        }

        public IDbConnection NewConnection()
        {
            // The connection is returned unopened; callers open it and dispose it.
            return new SQLiteConnection(_connectionString);
        }

        public IDataParameter Parameter(object value)
        {
            return new SQLiteParameter { Value = value };
        }

        public IDataParameter ParameterWithName(string parameterName, object value)
        {
            parameterName.AgainstNullOrEmpty(nameof(parameterName));

            return new SQLiteParameter { ParameterName = parameterName, Value = value };
        }

        public bool ColumnExists(string tableName, string columnName)
        {
            tableName.AgainstNullOrEmpty(nameof(tableName));
            columnName.AgainstNullOrEmpty(nameof(columnName));

            using (var connection = NewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"PRAGMA table_info({QuoteIdentifier(tableName)})";
                connection.Open();

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column names are matched ignoring case, so "Path" finds a column named
                        // "path".
                        if (columnName.Equals(reader["name"].ToString(), StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }

            return false;
        }

        public bool TableExists(string tableName)
        {
            tableName.AgainstNullOrEmpty(nameof(tableName));

            using (var connection = NewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"PRAGMA table_info({QuoteIdentifier(tableName)})";
                connection.Open();

                using (var reader = command.ExecuteReader())
                {
                    // table_info yields one row per column and no rows for a table that does not
                    // exist, so one successful Read is enough to answer true.
                    if (!reader.Read())
                        return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Returns a query that selects the last ROWID of the given table.
        /// </summary>
        public string RowIDQuery(string tableName)
        {
            tableName.AgainstNullOrEmpty(nameof(tableName));
            return $"SELECT ROWID FROM {QuoteIdentifier(tableName)} ORDER BY ROWID DESC LIMIT 1";
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles any inner quote, so my"tab becomes "my""tab"
        /// and cannot close the identifier early.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
