/*
 * Maps each kind of client database to its own SQLite file under one root directory, except the
 * recover database, which is a null object. MakeDatabase wraps a new adapter in a Database,
 * attaches the shared log and creates the schema only for a file that is missing or empty. It
 * creates the root directory first if needed.
 */
using System;
using System.IO;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Null;
using VALSAFEN.Client.Core.DB.Schemas;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.Integration.SQLite.Win {
    public class SqliteDbFactory : IDatabaseFactory {
        private readonly string rootDirectory;
        /// <summary>
        /// One log instance is shared by every database this factory creates.
        /// </summary>
        private readonly ILog log = LogManager.GetLog("Sqlite");

        public SqliteDbFactory(string rootDirectory) {
            if (string.IsNullOrEmpty(rootDirectory))
                throw new ArgumentNullException("rootDirectory");
            this.rootDirectory = rootDirectory;
        }

        public IDatabase NewRecoverDatabase() {
            return new NullDatabase();
        }

        public IDatabase NewConfigDatabase() {
            return MakeDatabase(Path.Combine(rootDirectory, "config.db"), new DbSchemaConfig());
        }

        public IDatabase NewStatisticsDatabase() {
            return MakeDatabase(Path.Combine(rootDirectory, "statistics.db"), new DbSchemaStatistics());
        }

        public IDatabase NewProtectDatabase() {
            return MakeDatabase(Path.Combine(rootDirectory, "protect.db"), new DbSchemaProtect());
        }

        private IDatabase MakeDatabase(string sqliteFilePath, DbSchema schema) {
            IDatabase database = new Database(new SqliteDbAdapter(sqliteFilePath)) {Log = log};

            // generate schema
            if (!File.Exists(sqliteFilePath) || new FileInfo(sqliteFilePath).Length == 0) {
                if (!Directory.Exists(rootDirectory))
                    Directory.CreateDirectory(rootDirectory);
                // new Version() is 0.0, so Generate gets the lowest possible version.
                schema.Generate(database, new Version());
            }
            return database;
        }
    }
}
