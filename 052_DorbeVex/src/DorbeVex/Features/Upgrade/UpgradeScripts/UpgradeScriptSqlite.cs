using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DorbeVex.Features.Upgrade.Hash;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Settings.Const;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    /// <summary>
    /// Base of the scripts that upgrade the SQLite storage database (Storage.db in the common
    /// application data folder). Its DbVersion table holds the version the database was last
    /// upgraded to; each script that runs records its own version there.
    /// </summary>
    abstract class UpgradeScriptSqlite : UpgradeScript
    {
        private IDatabase _storageDb;
        private bool _isNewDatabase;

        protected UpgradeScriptSqlite(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        protected string StorageDbPath => Path.Combine(CommonApplicationDataFolder, Filenames.StorageDb);

        /// <summary>
        /// Opened once per script; the file is created on first use when it does not exist yet.
        /// </summary>
        protected IDatabase StorageDb
        {
            get
            {
                if (_storageDb == null)
                {
                    _isNewDatabase = !File.Exists(StorageDbPath);
                    _storageDb = NewSqliteDatabase(StorageDbPath, "StorageDb.{0}");
                }
                return _storageDb;
            }
        }

        /// <summary>
        /// True when the storage database did not exist before this script opened it.
        /// </summary>
        protected bool IsNewDatabase => StorageDb != null && _isNewDatabase;

        /// <summary>
        /// The version recorded in DbVersion; 0.0 when none is recorded.
        /// </summary>
        protected Version StorageDbVersion()
        {
            string value = StorageDb.TableExists("DbVersion") ? StorageDb.ExecuteScalar<string>("SELECT Version FROM DbVersion") : null;
            return string.IsNullOrEmpty(value) ? new Version(0, 0) : Version.Parse(value);
        }

        /// <summary>
        /// Runs a statement whose placeholders are named ($Name), binding the values to the names
        /// in the order they first appear: the provider binds values without a name to ? only.
        /// </summary>
        protected int ExecuteNonQueryNamed(string sql, params object[] values)
        {
            string[] names = Regex.Matches(sql, @"\$\w+").Cast<Match>().Select(m => m.Value).Distinct().ToArray();
            using (IDbConnection connection = StorageDb.NewConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    StorageDb.AddParameterWithName(command, names[i], values[i]);
                }
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        protected IDatabase NewSqliteDatabase(string filePath, string nameFormat)
        {
            Program.Log.Debug("Opening " + string.Format(nameFormat, Path.GetFileName(filePath)));
            return new Database(new SqliteDatabaseAdapter(filePath)) { Log = Program.Log };
        }

        /// <summary>
        /// The BuzHash32 of the text's 8-bit characters.
        /// </summary>
        protected uint Hash(string value)
        {
            return new BuzHash32().Hash(Encoding.Default.GetBytes(value));
        }

        public override void Run()
        {
            base.Run();
            if (CanRun() && StorageDbVersion() < Version)
            {
                StorageDb.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS DbVersion (Version TEXT, UpgradeInProgress INTEGER)");
                if (StorageDb.ExecuteNonQuery("UPDATE DbVersion SET Version = ?, UpgradeInProgress = ?", Version.ToString(), false) == 0)
                {
                    StorageDb.ExecuteNonQuery("INSERT INTO DbVersion (Version, UpgradeInProgress) VALUES (?, ?)", Version.ToString(), false);
                }
                Program.Log.Debug("Storage database version set to {0}", Version);
            }
        }
    }
}
