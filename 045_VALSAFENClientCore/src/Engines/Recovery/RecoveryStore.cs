using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	/// <summary>
	/// Filter of a recovery store: the file conditions of RecoveryFilter plus the path filter that
	/// is handed to the folders' Children.
	/// </summary>
	public class RecoveryStoreFilter : RecoveryFilter
	{
		public RecoveryStoreFilter(string fileName, long fileSizeInKbFrom, long fileSizeInKbTo, DateTime dateFrom, DateTime dateTo)
			: base(fileName, fileSizeInKbFrom, fileSizeInKbTo, dateFrom, dateTo)
		{
		}

		public string PathFilter { get; set; }
	}

	/// <summary>
	/// The backed-up data held in the recovery database (filled by RecoveryService): one
	/// RecoveryDirectory per system (ID 0, the root that RecoveryService walks up to) with the
	/// folder tree of the Folders table below it; each folder loads its files on demand.
	/// </summary>
	public class RecoveryStore
	{
		private readonly IDatabase _database;

		public RecoveryStore(IDatabase database = null, RecoveryStoreFilter filter = null)
		{
			_database = database ?? DB.DB.Recover();
			Filter = filter;
		}

		public RecoveryStoreFilter Filter { get; }

		/// <summary>
		/// Builds the systems from the database, below the given root (after any it already holds)
		/// or a new one; with loadFiles the folders' files are loaded too, so that the
		/// whole tree is in memory.
		/// </summary>
		public DataUnit[] GetSystems(bool loadFiles = false, Root root = null)
		{
			var systems = new Dictionary<string, RecoveryDirectory>(StringComparer.InvariantCultureIgnoreCase);
			var rows = _database.ExecuteReader("SELECT sysName, folderId, folderPath FROM Folders ORDER BY sysName, folderPath;");
			foreach (var row in rows)
			{
				var sysName = (string)row["sysName"];
				if (!systems.TryGetValue(sysName, out RecoveryDirectory system))
				{
					system = new RecoveryDirectory(sysName, Filter, _database);
					systems.Add(sysName, system);
				}

				DataUnit current = system;
				foreach (var part in ((string)row["folderPath"]).Split(DataUnitPath.Separator, StringSplitOptions.RemoveEmptyEntries))
				{
					current = current[part] ?? current.Add(new RecoveryDirectory(part, Filter, _database));
				}

				if (!ReferenceEquals(current, system))
					current.ID = Convert.ToInt64(row["folderId"]);
			}

			// The systems hang below a root, as RootRoot and PathRelative expect of every tree.
			var result = systems.Values.Cast<DataUnit>().ToArray();
			root = root ?? new Root();
			foreach (var system in result)
				root.Add(system);

			if (loadFiles)
			{
				foreach (var system in result)
					LoadAll(system);
			}

			return result;
		}

		public DataUnit[] GetSystems(Root root)
		{
			return GetSystems(false, root);
		}

		private void LoadAll(DataUnit unit)
		{
			if (!unit.IsContainer)
				return;
			foreach (var child in ((ContainerDataUnit)unit).Children(false, Filter?.PathFilter))
				LoadAll(child);
		}
	}
}
