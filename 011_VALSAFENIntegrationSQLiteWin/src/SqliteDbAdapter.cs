using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Utilities;
using System;
using System.Data;
using System.Data.SQLite;

namespace VALSAFEN.Integration.SQLite.Win {
    public class SqliteDbAdapter : IDatabaseAdapter {
        private readonly SQLiteConnectionStringBuilder connectionBuilder;

        public SqliteDbAdapter(string filePath) {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");

            // Write-ahead journaling, pooling, a default timeout of 500 and UTC date handling
            // apply to every connection this adapter creates.
            connectionBuilder =
                new SQLiteConnectionStringBuilder {
                    DataSource = filePath,
                    Version = 3,
                    PageSize = 4*1024,
                    CacheSize = 10000,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    Pooling = true,
                    LegacyFormat = false,
                    DefaultTimeout = 500,
                    DateTimeKind = DateTimeKind.Utc,
                };
        }

        public IDbConnection NewConnection() {
            return new SQLiteConnection(connectionBuilder.ToString());
        }


        public IDataParameter Parameter(object value) {
            return new SQLiteParameter {Value = value};
        }

        public IDataParameter ParameterWithName(string parameterName, object value) {
            return new SQLiteParameter {ParameterName = parameterName, Value = value};
        }

        /// <summary>
        /// Reads one row per column of the table and compares its "name" value to columnName,
        /// ignoring case. A missing table gives no rows, so the result is false.
        /// </summary>
        public bool ColumnExists(string tableName, string columnName) {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");
            if (string.IsNullOrEmpty(columnName))
                throw new ArgumentNullException("columnName");

            using (var connection = NewConnection()) {
                using (var command = connection.CreateCommand()) {
                    command.CommandText = string.Format("PRAGMA table_info({0})", QuoteIdentifier(tableName));

                    connection.Open();

                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            if (columnName.Equals(reader["name"].ToString(), StringComparison.OrdinalIgnoreCase))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool TableExists(string tableName) {
            using (var connection = NewConnection()) {
                using (var command = connection.CreateCommand()) {
                    command.CommandText = string.Format("PRAGMA table_info({0})", QuoteIdentifier(tableName));

                    connection.Open();

                    using (var reader = command.ExecuteReader()) {
                        if (!reader.Read())
                            return false;
                    }
                }
            }
            return true;
        }

        public string RowIDQuery(string tableName) {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");

            // Gives the largest ROWID in the table, which is the newest row unless rowids were set
            // by hand. On an empty table the query returns no row.
            return string.Format("SELECT ROWID FROM {0} ORDER BY ROWID DESC LIMIT 1", QuoteIdentifier(tableName));
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles any quote inside it, so my"tab becomes
        /// "my""tab". A null name becomes "".
        /// </summary>
        private static string QuoteIdentifier(string name) {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
