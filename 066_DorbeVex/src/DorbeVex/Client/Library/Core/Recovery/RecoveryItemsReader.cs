/*
 * Reads an account's recovery database into contract trees and maps chosen contracts back to data
 * units, and keeps the highest delete, file and delta ids in one stored row. GetRecoveryItems
 * opens the account's recovery database and builds a filtered RecoveryStore. It takes the system
 * units, narrows them to one unit when a path is given, and turns them into contracts through the
 * lazy EnumerateItems. GetDataUnits goes the other way through ResolveDataUnit and FindDataUnit,
 * pointing each file at the version its contract names. RecoveryMax loads the RecoverMax row or
 * marks itself new, takes positive ids parsed from records, and writes them back with Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Common;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.Recovery
{
	/// <summary>
	/// Progress payload for one recovery item: key, file name, size, destination folder and
	/// processed/total counts, all fixed in the constructor and read-only afterwards.
	/// </summary>
	public class RecoveryItemEventArgs : global::System.EventArgs
	{
		public string FileName
		{
			get
			{
				return this.fileName;
			}
		}

		public string DesignationFolder
		{
			get
			{
				return this.designationFolder;
			}
		}

		public int ItemProcessed
		{
			get
			{
				return this.itemProcessed;
			}
		}

		public int ItemTotal
		{
			get
			{
				return this.itemTotal;
			}
		}

		public string Key
		{
			get
			{
				return this.key;
			}
		}

		public long Size
		{
			get
			{
				return this.size;
			}
		}

		public RecoveryItemEventArgs(string key, string fileName, long size, string designationFolder, int itemProcessed, int itemTotal)
		{
			this.key = key;
			this.fileName = fileName;
			this.size = size;
			this.designationFolder = designationFolder;
			this.itemProcessed = itemProcessed;
			this.itemTotal = itemTotal;
		}

		private readonly string fileName;

		private readonly string designationFolder;

		private readonly int itemProcessed;

		private readonly int itemTotal;

		private readonly string key;

		private readonly long size;
	}


	public class RecoveryItemsReader
	{
		public RecoveryItemsReader()
		{
		}

		/// <summary>
		/// A null filter becomes an empty one. Unset bounds widen to 0..long.MaxValue KB and
		/// DateTime.MinValue..MaxValue, so they never exclude anything. A blank path lists every
		/// system unit without children. A path lists only that unit plus one level of its
		/// children. loadVersions also emits each file's non-current versions.
		/// </summary>
		public RecoveryItemContract[] GetRecoveryItems(Account account, string path, RecoveryFilterContract filter, bool loadVersions)
		{
			SqliteDatabaseFactory sqliteDatabaseFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login);
			IDatabase database = sqliteDatabaseFactory.NewRecoverDatabase();
			if (filter == null)
			{
				filter = new global::VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery.RecoveryFilterContract();
			}
			global::VALSAFEN.Client.Core.Engines.Recovery.RecoveryStore recoveryStore = new global::VALSAFEN.Client.Core.Engines.Recovery.RecoveryStore(database, new global::VALSAFEN.Client.Core.Engines.Recovery.RecoveryStoreFilter(filter.FileName, (filter.FileSizeInKbFrom != null) ? filter.FileSizeInKbFrom.Value : 0L, (filter.FileSizeInKbTo != null) ? filter.FileSizeInKbTo.Value : long.MaxValue, (filter.DateFrom != null) ? filter.DateFrom.Value : global::System.DateTime.MinValue, (filter.DateTo != null) ? filter.DateTo.Value : global::System.DateTime.MaxValue)
			{
				PathFilter = filter.PathFilter
			});
			DataUnit[] systems = recoveryStore.GetSystems(false, null);
			DataUnit[] units = systems;
			bool includeChildren = false;
			if (!string.IsNullOrWhiteSpace(path))
			{
				DataUnit dataUnit = global::DorbeVex.Client.Library.Core.Recovery.RecoveryItemsReader.FindDataUnit(systems, path);
				if (dataUnit == null)
				{
					// A path that does not resolve yields an empty array, not null.
					return global::System.Array.Empty<RecoveryItemContract>();
				}
				includeChildren = true;
				units = new DataUnit[]
				{
					dataUnit
				};
			}
			// ToArray runs the lazy iterator here, while the store built above is still in scope.
			return this.EnumerateItems(units, true, includeChildren, loadVersions).ToArray<RecoveryItemContract>();
		}

		/// <summary>
		/// Uses an unfiltered store (null filter). Contracts whose path no longer resolves are
		/// dropped, so the result can be shorter than the input while keeping the order of the
		/// rest.
		/// </summary>
		public DataUnit[] GetDataUnits(Account account, RecoveryItemContract[] recoveryItems)
		{
			SqliteDatabaseFactory sqliteDatabaseFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login);
			IDatabase database = sqliteDatabaseFactory.NewRecoverDatabase();
			global::VALSAFEN.Client.Core.Engines.Recovery.RecoveryStore recoveryStore = new global::VALSAFEN.Client.Core.Engines.Recovery.RecoveryStore(database, null);
			DataUnit[] systems = recoveryStore.GetSystems(false, null);
			return Enumerable.ToArray<DataUnit>(Enumerable.Where<DataUnit>(Enumerable.Select<RecoveryItemContract, DataUnit>(recoveryItems, (RecoveryItemContract item) => global::DorbeVex.Client.Library.Core.Recovery.RecoveryItemsReader.ResolveDataUnit(systems, item)), (DataUnit unit) => unit != null));
		}

		/// <summary>
		/// For a file unit, a contract version that differs from the unit's current one is looked
		/// up by its FileId/DeltaId pair. For example, if current is (5,2) and the contract asks
		/// (5,1), the version with FileID 5 and DeltaID 1 becomes current. If no version matches,
		/// the current version stays.
		/// </summary>
		private static DataUnit ResolveDataUnit(DataUnit[] systems, RecoveryItemContract item)
		{
			string path = item.Path;
			DataUnit dataUnit = global::DorbeVex.Client.Library.Core.Recovery.RecoveryItemsReader.FindDataUnit(systems, path);
			RecoveryFile recoveryFile = dataUnit as global::VALSAFEN.Client.Core.Engines.Recovery.RecoveryFile;
			if (recoveryFile != null)
			{
				RecoveryFileContract file = (RecoveryFileContract)item;
				if (file.FileVersion != null && (recoveryFile.CurrentVersion.FileID != file.FileVersion.FileId || recoveryFile.CurrentVersion.DeltaID != file.FileVersion.DeltaId))
				{
					DataUnitVersion dataUnitVersion = Enumerable.FirstOrDefault<DataUnitVersion>(recoveryFile.Versions(), (DataUnitVersion v) => v.FileID == file.FileVersion.FileId && v.DeltaID == file.FileVersion.DeltaId);
					if (dataUnitVersion != null)
					{
						recoveryFile.CurrentVersion = dataUnitVersion;
					}
				}
			}
			return dataUnit;
		}

		/// <summary>
		/// Splits the path on DataUnitPath.Separator, dropping empty entries so leading or trailing
		/// separators do not matter. It matches the first segment against system names, then walks
		/// each later segment through the unit indexer. The path must contain at least one segment,
		/// since parts[0] is read.
		/// </summary>
		private static DataUnit FindDataUnit(DataUnit[] systems, string path)
		{
			string[] parts = path.Split(DataUnitPath.Separator, global::System.StringSplitOptions.RemoveEmptyEntries);
			DataUnit dataUnit = Enumerable.FirstOrDefault<DataUnit>(systems, (DataUnit s) => s.Name == parts[0]);
			if (dataUnit == null)
			{
				return null;
			}
			for (int i = 1; i < parts.Length; i++)
			{
				if (dataUnit.IsContainer)
				{
					((ContainerDataUnit)dataUnit).Children(false, null);
				}
				dataUnit = dataUnit[parts[i]];
				// A missing segment anywhere along the path makes the whole lookup return null.
				if (dataUnit == null)
				{
					return null;
				}
			}
			return dataUnit;
		}

		/// <summary>
		/// Lazy iterator. Directories become RecoveryDirectoryContract with total size and
		/// recursive file count. Their children are listed only when includePath is true, and the
		/// nested call passes false, so grandchildren are left null. Files yield one contract for
		/// the current version and, when includeFiles is true, one more per other version with the
		/// same Path. For example, a file with three versions yields three contracts, current
		/// first.
		/// </summary>
		private global::System.Collections.Generic.IEnumerable<RecoveryItemContract> EnumerateItems(DataUnit[] directoryUnits, bool recursive, bool includePath, bool includeFiles)
		{
			foreach (DataUnit dataUnit in directoryUnits)
			{
				string path = dataUnit.Path();
				if (dataUnit.IsContainer)
				{
					RecoveryDirectory recoveryDirectory = (RecoveryDirectory)dataUnit;
					RecoveryItemContract recoveryItemContract = new RecoveryDirectoryContract
					{
						Path = path,
						Children = (includePath ? this.EnumerateItems(recoveryDirectory.Children(!recursive, null), recursive, false, includeFiles).ToArray<RecoveryItemContract>() : null),
						FilesInfo = new CountAndSizeContract
						{
							SizeBytes = dataUnit.Size,
							Count = (long)recoveryDirectory.FilesCountRecursive
						}
					};
					yield return recoveryItemContract;
				}
				else
				{
					DataUnitVersion currentVersion = dataUnit.CurrentVersion;
					RecoveryItemContract recoveryItemContract2 = new RecoveryFileContract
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
					yield return recoveryItemContract2;
					if (includeFiles)
					{
						// Versions sharing the current FileIDAndDeltaID are skipped so the current
						// version is not emitted twice.
						foreach (DataUnitVersion dataUnitVersion in Enumerable.Where<DataUnitVersion>(dataUnit.Versions(), (DataUnitVersion v) => v.FileIDAndDeltaID != currentVersion.FileIDAndDeltaID))
						{
							recoveryItemContract2 = new RecoveryFileContract
							{
								Path = path,
								FileVersion = new FileVersionContract
								{
									CreatedAt = dataUnitVersion.DateTime,
									DeltaId = dataUnitVersion.DeltaID,
									FileId = dataUnitVersion.FileID,
									SizeBytes = dataUnitVersion.Size
								}
							};
							yield return recoveryItemContract2;
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Value object over three counters; two instances are equal when DeleteId, FileId and DeltaId
	/// all match.
	/// </summary>
	public sealed class RecoveryMax : global::System.IEquatable<RecoveryMax>
	{
		// The marks are read as CalnoNo's GrdService reads them: the first run of digits in the field.
		private const string IdPattern = @"\d{1,}";

		private readonly IDatabase db;

		/// <summary>
		/// True when Load found no row; Save inserts once and then clears it so later saves update
		/// instead.
		/// </summary>
		private bool isNew;

		private int fileId;

		private int deltaId;

		private readonly Regex idRegex = new Regex(IdPattern, RegexOptions.Compiled);

		/// <summary>
		/// A new record starts with DeleteId 1 and FileId and DeltaId 0.
		/// </summary>
		private long deleteId = 1L;

		private RecoveryMax(IDatabase db, bool isNew)
		{
			this.db = db;
			this.isNew = isNew;
		}

		public long DeleteId
		{
			get
			{
				return this.deleteId;
			}
		}

		private void UpdateDeleteId(long value)
		{
			this.deleteId = value;
		}

		public int FileId
		{
			get
			{
				return this.fileId;
			}
		}

		private void UpdateFileId(int value)
		{
			this.fileId = value;
		}

		public int DeltaId
		{
			get
			{
				return this.deltaId;
			}
		}

		private void UpdateDeltaId(int value)
		{
			this.deltaId = value;
		}

		/// <summary>
		/// Insert and update bind the same three values but in different column orders, so the
		/// parameter arrays must follow their own statements.
		/// </summary>
		public void Save()
		{
			if (this.isNew)
			{
				this.db.ExecuteNonQuery("INSERT INTO RecoverMax(deleteMax, vlistpkMax, deltapkMax) VALUES(?, ?, ?) ", new object[]
				{
					this.DeleteId,
					this.FileId,
					this.DeltaId
				});
				this.isNew = false;
				return;
			}
			// The table holds the one row of this account's recovery database.
			this.db.ExecuteNonQuery("UPDATE RecoverMax set vlistpkMax = ?, deltapkMax = ?, deleteMax = ?", new object[]
			{
				this.FileId,
				this.DeltaId,
				this.DeleteId
			});
		}

		/// <summary>
		/// Reads the first row only. Each column is converted with Convert.ToInt32 or ToInt64, so a
		/// stored value outside int range for FileID or DeltaID throws.
		/// </summary>
		public static global::DorbeVex.Client.Library.Core.Recovery.RecoveryMax Load(IDatabase db)
		{
			Guard.AgainstNull<IDatabase>(db, "db");
			DatabaseRow databaseRow = db.ExecuteQueryOne("SELECT deleteMax AS DeleteID, vlistpkMax AS FileID, deltapkMax AS DeltaID FROM RecoverMax LIMIT 1", global::System.Array.Empty<object>());
			if (databaseRow == null)
			{
				return new global::DorbeVex.Client.Library.Core.Recovery.RecoveryMax(db, true);
			}
			global::DorbeVex.Client.Library.Core.Recovery.RecoveryMax recoveryMax = new global::DorbeVex.Client.Library.Core.Recovery.RecoveryMax(db, false);
			recoveryMax.UpdateFileId(global::System.Convert.ToInt32(databaseRow["FileID"]));
			recoveryMax.UpdateDeltaId(global::System.Convert.ToInt32(databaseRow["DeltaID"]));
			recoveryMax.UpdateDeleteId(global::System.Convert.ToInt64(databaseRow["DeleteID"]));
			return recoveryMax;
		}

		public override string ToString()
		{
			return string.Format("Max DeleteId: {0}, DeltaId: {1}, FileId: {2}", this.DeleteId, this.DeltaId, this.FileId);
		}

		/// <summary>
		/// Splits on '?' and needs at least three fields: the second-to-last holds the delta id and
		/// the third-to-last the file id. For example, "a?17x?42?end" gives delta 42 and file 17. A
		/// zero or unparsable value is ignored. Only positivity and difference are checked, so an
		/// id can also move lower.
		/// </summary>
		public void ParseDeltaWithFileIds(string recoveryRecord)
		{
			if (string.IsNullOrEmpty(recoveryRecord))
			{
				return;
			}
			string[] array = recoveryRecord.Split(new char[]
			{
				'?'
			});
			if (array.Length < 3)
			{
				return;
			}
			int num = this.ParseNumber(array[array.Length - 2]);
			int num2 = this.ParseNumber(array[array.Length - 3]);
			if (num > 0 && num != this.DeltaId)
			{
				this.UpdateDeltaId(num);
			}
			if (num2 > 0 && num2 != this.FileId)
			{
				this.UpdateFileId(num2);
			}
		}

		public void ParseDeleteId(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			long num;
			// A failed parse leaves num at 0, which the check below ignores.
			long.TryParse(value.Trim(), out num);
			if (num > 0L && num != this.DeleteId)
			{
				this.UpdateDeleteId(num);
			}
		}

		/// <summary>
		/// Takes the first run of digits, so "id=12a34" gives 12. No digits gives an empty match,
		/// and a run too large for int fails TryParse; both return 0.
		/// </summary>
		private int ParseNumber(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return 0;
			}
			int num;
			int.TryParse(this.idRegex.Match(value).Value, out num);
			return num;
		}

		/// <summary>
		/// Same rule as the parsers: only a positive value that differs from the current one
		/// replaces it.
		/// </summary>
		public void SetDeleteId(long id)
		{
			if (id > 0L && id != this.DeleteId)
			{
				this.UpdateDeleteId(id);
			}
		}

		public bool Equals(global::DorbeVex.Client.Library.Core.Recovery.RecoveryMax other)
		{
			return other != null && (this == other || (this.DeleteId == other.DeleteId && this.FileId == other.FileId && this.DeltaId == other.DeltaId));
		}

		public override bool Equals(object obj)
		{
			// Requires the exact runtime type before comparing the three ids.
			return obj != null && (this == obj || (!(obj.GetType() != base.GetType()) && this.Equals((global::DorbeVex.Client.Library.Core.Recovery.RecoveryMax)obj)));
		}

		/// <summary>
		/// Combines the same three fields Equals compares, multiplying by 397 between XORs, so
		/// equal instances hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int num = this.DeleteId.GetHashCode();
			num = (num * 397 ^ this.FileId);
			return num * 397 ^ this.DeltaId;
		}
	}
}
