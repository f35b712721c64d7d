/*
 * Opens each of the client's SQLite databases, creating or upgrading its schema as it opens.
 * Config and statistics files live under the root path. Protect and recover files are named after
 * the user, and when no user is set the factory hands out null databases instead. The local-backup
 * protect file lives in a folder given by the caller. Every real database goes through
 * NewDatabase, which builds the adapter, chooses Generate or Upgrade by the file's state, and
 * grants built-in users full access to the file.
 */
using Operations.Logger;
using System;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.DB.Null;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Schemas;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.DB
{
    public class SqliteDatabaseFactory : IDatabaseFactory
	{
		public const string ConfigDbFileName = "ValleLin.db";

		private static readonly ILog Log = Context.I.LogManager.GetLog("Sqlite");
		/// <summary>
		/// Null until a non-empty user name is given through the constructor or UserName. While
		/// null, NewRecoverDatabase and NewProtectDatabase return null databases.
		/// </summary>
		private string _recoverDbFileName;

		private string _protectDbFileName;

		private readonly string _rootPath;
		private readonly string _statisticsDbFileName = "statistics.db";

		public IDatabase NewIgnyteSessionsInfoDatabase(string ignyteTargetFolderPath)
		{
			return NewDatabase(ignyteTargetFolderPath, new DbSchemaIgnyteSessionsInfo());
		}

		public string ProtectDbFilePath
		{
			get
			{
				return Path.Combine(_rootPath, _protectDbFileName);
			}
		}

		public string RecoverDbFilePath
		{
			get
			{
				return Path.Combine(_rootPath, _recoverDbFileName);	
			}
		}

		public string ConfigDbFilePath
		{
			get
			{
				return Path.Combine(_rootPath, ConfigDbFileName);	
			}
		}

		public SqliteDatabaseFactory(string rootPath) : this(rootPath, string.Empty)
		{
		}

		public SqliteDatabaseFactory(string rootPath, string userName)
		{
			rootPath.AgainstNullOrEmpty(nameof(rootPath));

			_rootPath = rootPath;

			if (!string.IsNullOrEmpty(userName))
			{
				_protectDbFileName = $"protect_{userName}.db";
				_recoverDbFileName = $"recover_{userName}.db";
			}
		}

		/// <summary>
		/// The account whose protect and recover databases this factory opens (as the constructor's userName).
		/// </summary>
		public string UserName
		{
			set
			{
				// An empty value clears both names, so later calls get null databases. A value
				// such as bob gives protect_bob.db and recover_bob.db.
				_protectDbFileName = string.IsNullOrEmpty(value) ? null : $"protect_{value}.db";
				_recoverDbFileName = string.IsNullOrEmpty(value) ? null : $"recover_{value}.db";
			}
		}

		public IDatabase NewConfigDatabase()
		{
			return NewDatabase(ConfigDbFilePath, new DbSchemaConfig());
		}

		public IDatabase NewRecoverDatabase()
		{
			if (string.IsNullOrEmpty(_recoverDbFileName))
				return new NullDatabase();

			return NewDatabase(RecoverDbFilePath, new DbSchemaRecover());
		}

		public async Task<IProtectRepositoryDatabase> NewProtectDatabase(object syncObj)
		{
			if (string.IsNullOrEmpty(_protectDbFileName))
				return new NullProtectRepositoryDatabase();

			var schema = new DbSchemaProtect();
			// The cast relies on the creator passed here returning a ProtectRepositoryDatabase
			// instead of the default Database.
			var db = (IProtectRepositoryDatabase) NewDatabase(ProtectDbFilePath, schema,
				adapter => new ProtectRepositoryDatabase(adapter));

			// A protect file whose file-path column is not split is converted on a worker task
			// under a lock on syncObj. The method awaits that task before returning the database.
			if (!schema.IsFilePathColumnSplitted(db))
			{
				await Task.Factory.StartNew(() =>
				{
					lock (syncObj)
					{
						schema.ConvertProtectedData(db, Log);
					}
				});
			}

			return db;
		}

		public IDatabase NewLBProtectDatabase(string pathToLocalBackupFolder)
		{
			if (string.IsNullOrEmpty(pathToLocalBackupFolder))
				return new NullDatabase();

			var _pathToLocalBackupFolder = pathToLocalBackupFolder;

			// A path starting with a backslash gets two more backslashes in front before
			// lbprotect.db is appended.
			if (_pathToLocalBackupFolder.StartsWith("\\"))
				_pathToLocalBackupFolder = "\\\\" + _pathToLocalBackupFolder;

			var lbProtectDbPath = Path.Combine(_pathToLocalBackupFolder, "lbprotect.db");
			return NewDatabase(lbProtectDbPath, new DbSchemaLBProtect());
		}

		public IDatabase NewStatisticsDatabase()
		{
			return NewDatabase(Path.Combine(_rootPath, _statisticsDbFileName), new DbSchemaStatistics());
		}

		/// <summary>
		/// Create new Database with creation or upgrading DB schema.
		/// </summary>		
		private IDatabase NewDatabase(string path, DbSchema schema, Func<IDatabaseAdapter, IDatabase> customDbInstanceCreator = null)
		{
			var adapter = NewAdapter(path); 
			var db = customDbInstanceCreator != null ? customDbInstanceCreator(adapter) : new Database(adapter); // Use Custom Database

			db.Log = Log;

			// A missing or zero-length file counts as new and gets the schema at the application's
			// current version. Any other file is upgraded in place.
			if (!File.Exists(path) || new FileInfo(path).Length == 0)
			{
				//the database is new and will be created with the highest version of the schema
				schema.Generate(db, ApplicationSettings.Version);
			}
			else
			{
				// Update existed db file resource
				schema.Upgrade(db);
			}

			// Runs on every open, for new and existing files alike.
			AccessControl.SetFullAccessToFile(path, WellKnownSidType.BuiltinUsersSid);

			return db;
		}

		private IDatabaseAdapter NewAdapter(string path)
		{
			return new SqliteDatabaseAdapter(path);
		}
	}
}
