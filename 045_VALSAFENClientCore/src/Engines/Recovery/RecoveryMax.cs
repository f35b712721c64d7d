using System;
using System.Text.RegularExpressions;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.DB;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	/// <summary>
	/// The highest delete, file and delta ids of the recovery data already fetched (the Recovery
	/// table of the recovery database), so that a refresh asks the server only for what is newer.
	/// 066's DorbeVex.Client.Library.Core.Recovery.RecoveryMax is the older form.
	/// </summary>
	public sealed class RecoveryMax : IEquatable<RecoveryMax>
	{
		private const string IdPattern = "ID_PATTERN";

		private readonly IDatabase db;
		private readonly Regex idRegex = new Regex(IdPattern, RegexOptions.Compiled);
		private bool isNew;

		/// <summary>
		/// A fresh instance starts at DeleteId 1 with FileId and DeltaId 0.
		/// </summary>
		private RecoveryMax(IDatabase db, bool isNew)
		{
			this.db = db;
			this.isNew = isNew;
		}

		public long DeleteId { get; private set; } = 1L;

		public int FileId { get; private set; }

		public int DeltaId { get; private set; }

		public static RecoveryMax Load(IDatabase db)
		{
			Guard.AgainstNull(db, "db");
			// Ascending LastChange, so the row changed longest ago is taken.
			DatabaseRow row = db.ExecuteQueryOne("SELECT DeleteID, FileID, DeltaID FROM Recovery ORDER BY LastChange LIMIT 1");
			if (row == null)
			{
				// No stored row: the first Save inserts instead of updating.
				return new RecoveryMax(db, true);
			}
			return new RecoveryMax(db, false)
			{
				FileId = Convert.ToInt32(row["FileID"]),
				DeltaId = Convert.ToInt32(row["DeltaID"]),
				DeleteId = Convert.ToInt64(row["DeleteID"])
			};
		}

		public void Save()
		{
			if (isNew)
			{
				db.ExecuteNonQuery("INSERT INTO Recovery(DeleteID, FileID, DeltaID) VALUES(?, ?, ?) ", DeleteId, FileId, DeltaId);
				isNew = false;
				return;
			}
			// The row is matched on DeleteID, so after SetDeleteId changes it, this updates the row
			// holding the new value, not the one loaded.
			db.ExecuteNonQuery("UPDATE Recovery set FileID = ?, DeltaID = ? , LastChange = datetime('now') WHERE DeleteID = ?", FileId, DeltaId, DeleteId);
		}

		public void SetDeleteId(long id)
		{
			if (id > 0L && id != DeleteId)
			{
				DeleteId = id;
			}
		}

		/// <summary>
		/// At least three '?'-separated fields are needed; for "a?b?c?d" DeltaId is read from "c"
		/// and FileId from "b". Zero or unparsable values leave the stored ids unchanged.
		/// </summary>
		public void ParseDeltaWithFileIds(string recoveryRecord)
		{
			if (string.IsNullOrEmpty(recoveryRecord))
			{
				return;
			}
			string[] fields = recoveryRecord.Split('?');
			if (fields.Length < 3)
			{
				return;
			}
			int deltaId = ParseNumber(fields[fields.Length - 2]);
			int fileId = ParseNumber(fields[fields.Length - 3]);
			if (deltaId > 0 && deltaId != DeltaId)
			{
				DeltaId = deltaId;
			}
			if (fileId > 0 && fileId != FileId)
			{
				FileId = fileId;
			}
		}

		/// <summary>
		/// Equal when the three ids are; a refresh compares the ids loaded before and after it.
		/// </summary>
		public bool Equals(RecoveryMax other)
		{
			return other != null && DeleteId == other.DeleteId && FileId == other.FileId && DeltaId == other.DeltaId;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RecoveryMax);
		}

		public override int GetHashCode()
		{
			int hash = DeleteId.GetHashCode();
			hash = hash * 397 ^ FileId;
			return hash * 397 ^ DeltaId;
		}

		private int ParseNumber(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return 0;
			}
			// No match gives an empty Value, which fails to parse and returns 0.
			int.TryParse(idRegex.Match(value).Value, out int number);
			return number;
		}
	}
}
