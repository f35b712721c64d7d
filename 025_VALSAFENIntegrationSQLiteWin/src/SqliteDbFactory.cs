/*
 * Creates the application's SQLite databases as files under the root folder or a caller-given
 * folder, each paired with its own schema. Every file-backed creator goes through MakeDatabase,
 * which builds an adapter, wraps it in a Database or a caller-supplied subclass, attaches the
 * shared log and generates the schema when the file is missing or empty. The protect database also
 * checks whether its data still needs converting and runs that conversion on a background task
 * under the caller's lock before returning. The recover database is a NullDatabase with no file
 * behind it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Null;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Schemas;
using Operations.Logger;

namespace VALSAFEN.Integration.SQLite.Win
{
    public class SqliteDbFactory : IDatabaseFactory
    {
        /// <summary>
        /// One log named Sqlite is attached to every database this factory makes.
        /// </summary>
        private readonly ILog _log = Context.I.LogManager.GetLog("Sqlite");

        private readonly string _rootPath;

        /// <summary>
        /// Stays null until NewProtectDatabase runs.
        /// </summary>
        public string ProtectDbFilePath { get; private set; }

        public SqliteDbFactory(string rootPath)
        {
            Guard.AgainstNullOrEmpty(rootPath, "rootPath");

            _rootPath = rootPath;
        }

        public IDatabase NewRecoverDatabase()
        {
            return new NullDatabase();
        }

        public IDatabase NewConfigDatabase()
        {
            return MakeDatabase(
                Path.Combine(_rootPath, "config.db"),
                new DbSchemaConfig());
        }

        public IDatabase NewStatisticsDatabase()
        {
            return MakeDatabase(
              Path.Combine(_rootPath, "statistics.db"),
                new DbSchemaStatistics());
        }

        public async Task<IProtectRepositoryDatabase> NewProtectDatabase(object syncObj)
        {
            ProtectDbFilePath = Path.Combine(_rootPath, "protect.db");

            DbSchemaProtect schema = new DbSchemaProtect();
            // The delegate makes MakeDatabase return a ProtectRepositoryDatabase instead of a
            // plain Database, and that object is what is cast here.
            var db = (IProtectRepositoryDatabase)MakeDatabase(
                            ProtectDbFilePath,
                            new DbSchemaProtect(),
                            (adapter) => new ProtectRepositoryDatabase(adapter));

            if (!schema.IsFilePathColumnSplitted(db))
            {
                // The conversion runs on a thread-pool task while holding a lock on syncObj, so
                // other code locking the same object waits; the await keeps db from being returned
                // until the conversion ends.
                await Task.Factory.StartNew(() =>
                {
                    lock (syncObj)
                    {
                        schema.ConvertProtectedData(db, _log);
                    }
                });
            }

            return db;
        }

        public IDatabase NewLBProtectDatabase(string pathToLocalBackupFolder)
        {
            if (string.IsNullOrEmpty(pathToLocalBackupFolder))
                throw new ArgumentNullException("pathToLocalBackupFolder");

            return MakeDatabase(Path.Combine(pathToLocalBackupFolder, "lbprotect.db"),
                            new DbSchemaLBProtect());
        }

        /// <summary>
        /// Creates new instance of Database object and does additional setup
        /// </summary>
        private IDatabase MakeDatabase(
            string sqliteFilePath,
            DbSchema schema,
            Func<SqliteDbAdapter, Database> customDbInstanceCreator = null)
        {
            // Each call makes a new adapter with its own connection string for this file.
            var adapter = NewAdapter(sqliteFilePath);

            var db = customDbInstanceCreator == null
                                        ? new Database(adapter)
                                        : customDbInstanceCreator.Invoke(adapter);
            db.Log = _log;

            // A missing file or a zero-length one counts as new and gets its schema; an existing
            // non-empty file is used as it is.
            if (File.Exists(sqliteFilePath) == false
                || new FileInfo(sqliteFilePath).Length == 0)
            {
                if (!Directory.Exists(_rootPath))
                    Directory.CreateDirectory(_rootPath);

                // Passes version 0.0 as the starting version to Generate.
                schema.Generate(db, new Version());
            }

            return db;
        }

        public SqliteDbAdapter NewAdapter(string dbPath)
        {
            return new SqliteDbAdapter(dbPath);
        }

        public IDatabase NewIgnyteSessionsInfoDatabase(string ignyteTargetFolderPath)
        {
            Guard.AgainstNullOrEmpty(ignyteTargetFolderPath, "ignyteTargetFolderPath");

            return MakeDatabase(Path.Combine(ignyteTargetFolderPath, "sessions.db"),
                            new DbSchemaIgnyteSessionsInfo());
        }
    }
}
