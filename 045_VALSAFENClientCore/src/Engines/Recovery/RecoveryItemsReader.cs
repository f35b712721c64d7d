/*
 * Lists what a user can restore from the account's local recovery database and maps chosen items
 * back to database units. GetRecoveryItems opens the store with the request's filter and takes
 * either the root systems or the one unit its path resolves to. Convert then streams them out as
 * directory or file contracts, one contract per file version. GetDataUnits goes the other way: it
 * resolves each contract's path against the systems and moves a file to the version the contract
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryItemsReader
	{
		/// <summary>
		/// Returns no items when a non-blank path resolves to no unit. A blank or null path lists
		/// the root systems alone, with no children.
		/// </summary>
		public RecoveryItemContract[] GetRecoveryItems(Account account, string path, RecoveryFilterContract filter, bool loadVersions)
		{
			SqliteDatabaseFactory dbFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login);
			IDatabase database = dbFactory.NewRecoverDatabase();
			// A null filter becomes an empty one, so every bound below falls back to its open
			// default.
			filter ??= new RecoveryFilterContract();

			string fileName = filter.FileName;
			// Missing bounds span the whole range: sizes 0 to long.MaxValue, dates
			// DateTime.MinValue to DateTime.MaxValue.
			long minSize = filter.FileSizeInKbFrom ?? 0;
			long maxSize = filter.FileSizeInKbTo ?? long.MaxValue;
			System.DateTime fromDate = filter.DateFrom ?? System.DateTime.MinValue;
			System.DateTime toDate = filter.DateTo ?? System.DateTime.MaxValue;
			RecoveryStore recoveryStore = new RecoveryStore(database, new RecoveryStoreFilter(fileName, minSize, maxSize, fromDate, toDate) { PathFilter = filter.PathFilter });
			
			DataUnit[] rootSystems = recoveryStore.GetSystems();
			DataUnit[] dataUnits = rootSystems;
			bool loadFiles = false;
			if (!string.IsNullOrWhiteSpace(path))
			{
				DataUnit unit = FindUnit(rootSystems, path);
				if (unit == null)
				{
					return System.Array.Empty<RecoveryItemContract>();
				}
				// Only a resolved path turns on child listing, one level deep under that unit.
				loadFiles = true;
				dataUnits = [unit];
			}
			// Convert's second parameter is loadFiles and its third is loadChildren. So this call
			// passes true for loadFiles and the local loadFiles as loadChildren.
			return Convert(dataUnits, true, loadFiles, loadVersions).ToArray();
		}

		/// <summary>
		/// The store here gets no filter. Contracts whose paths no longer resolve are dropped, so
		/// the result can be shorter than the input.
		/// </summary>
		public DataUnit[] GetDataUnits(Account account, RecoveryItemContract[] recoveryItems)
		{
			SqliteDatabaseFactory dbFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login);
			RecoveryStore recoveryStore = new RecoveryStore(dbFactory.NewRecoverDatabase());
			DataUnit[] systems = recoveryStore.GetSystems();
			return recoveryItems.Select(ri => FindUnit(systems, ri)).Where(ri => ri != null).ToArray();
		}

		/// <summary>
		/// Changes the found file itself: CurrentVersion is set to the version whose FileID and
		/// DeltaID match the contract's. If no version matches, the current one is kept.
		/// </summary>
		private static DataUnit FindUnit(DataUnit[] systems, RecoveryItemContract recoveryItem)
		{
			string path = recoveryItem.Path;
			DataUnit unit = FindUnit(systems, path);
			if (unit is RecoveryFile recoveryFile)
			{
				RecoveryFileContract file = (RecoveryFileContract)recoveryItem;
				if (file.FileVersion != null)
				{
					if (recoveryFile.CurrentVersion.FileID != file.FileVersion.FileId || recoveryFile.CurrentVersion.DeltaID != file.FileVersion.DeltaId)
					{
						DataUnitVersion version = recoveryFile.Versions().FirstOrDefault(item => item.FileID == file.FileVersion.FileId && item.DeltaID == file.FileVersion.DeltaId);
						if (version != null)
						{
							recoveryFile.CurrentVersion = version;
						}
					}
				}
			}

			return unit;
		}

		/// <summary>
		/// Walks a path one name at a time, starting at a root system. For example, "C\Users\a.txt"
		/// splits into "C", "Users" and "a.txt". Empty pieces from doubled or trailing separators
		/// are dropped. The walk returns null as soon as any step has no match.
		/// </summary>
		private static DataUnit FindUnit(DataUnit[] systems, string path)
		{
			// The items' paths are the units' own (DataUnit.Path joins with '\\'), where the local separator may differ.
			string[] pathFragments = path.Split(new[] { '\\', DataUnitPath.SeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries);
			DataUnit unit = systems.FirstOrDefault(s => s.Name == pathFragments[0]);
			if (unit == null)
			{
				return null;
			}

			for (int i = 1; i < pathFragments.Length && unit != null; i++)
			{
				// The result of Children(false) is thrown away. The call is made on the container
				// before the indexer looks up the next name.
				if (unit.IsContainer)
				{
					((ContainerDataUnit)unit).Children(false);
				}

				unit = unit[pathFragments[i]];
			}

			return unit;
		}

		/// <summary>
		/// A lazy iterator, so nothing is read until the caller enumerates it, here through
		/// ToArray.
		/// </summary>
		private IEnumerable<RecoveryItemContract> Convert(DataUnit[] dataUnits, bool loadFiles, bool loadChildren, bool loadVersions)
		{
			foreach (DataUnit dataUnit in dataUnits)
			{
				string path = dataUnit.Path();
				if (dataUnit.IsContainer)
				{
					RecoveryDirectory recoveryDirectory = (RecoveryDirectory)dataUnit;
					// Children are converted with loadChildren set to false, so nesting stops
					// after one level. Children receives the negation of loadFiles.
					yield return new RecoveryDirectoryContract
					{
						Path = path,
						Children = loadChildren ? Convert(recoveryDirectory.Children(!loadFiles), loadFiles, false, loadVersions).ToArray() : null,
						FilesInfo = new CountAndSizeContract() { SizeBytes = recoveryDirectory.Size, Count = recoveryDirectory.FilesCountRecursive }
					};

					continue;
				}

				DataUnitVersion currentVersion = dataUnit.CurrentVersion;
				yield return new RecoveryFileContract
				{
					Path = path,
					FileVersion = new FileVersionContract
					{
						CreatedAt = currentVersion.DateTime,
						DeltaId = currentVersion.DeltaID,
						FileId = currentVersion.FileID,
						SizeBytes = currentVersion.Size
					}
				};

				// Versions are compared on FileIDAndDeltaID, so the current version is not yielded
				// twice. A file with three versions gives three contracts with the same Path, the
				// current one first.
				if (loadVersions)
				{
					foreach (DataUnitVersion version in dataUnit.Versions().Where(item => item.FileIDAndDeltaID != currentVersion.FileIDAndDeltaID))
					{
						yield return new RecoveryFileContract
						{
							Path = path,
							FileVersion = new FileVersionContract
							{
								CreatedAt = version.DateTime,
								DeltaId = version.DeltaID,
								FileId = version.FileID,
								SizeBytes = version.Size
							}
						};
					}
				}
			}
		}
	}
}
