/*
 * Represents a backed-up file in the recovery tree, holding its selected version and a count of
 * its stored versions. The version list is built lazily. A single version, or a file without a
 * parent, yields just the current one; otherwise rows are read from the recovery database by
 * original name and parent folder id, then cached. Setting CurrentVersion pushes the size change
 * up through the DeltaSize of every parent container.
 */
using System;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	[System.Diagnostics.DebuggerDisplay("file:{Name} [{IsChecked}]")]
	public class RecoveryFile : TerminalDataUnit
	{
		private readonly int _versionsCount;
		private DataUnitVersion[] _versions;
		private DataUnitVersion _currentVersion;
		private readonly string _originalName;

		public RecoveryFile(string name, DataUnitVersion currentVersion, bool? isChecked = false, int versionsCount = 1, string originalName = null)
			: base(name)
		{
			_currentVersion = Guard.AgainstNull(currentVersion, nameof(currentVersion));
			_versionsCount = Guard.AgainstLess(versionsCount, 1, nameof(versionsCount));
			this.isChecked = isChecked.GetValueOrDefault();
			_originalName = originalName;
		}

		public override DataUnitVersion CurrentVersion
		{
			get { return _currentVersion; }
			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(value));

				// The net change works out to new size minus old size. For example, goal 100, old
				// 80 and new 120 give 120-100-(80-100)=40, which is added to each ancestor.
				var goalSize = Versions()[0].Size;
				var currSize = _currentVersion.Size;
				_currentVersion = value;

				var deltaSize = _currentVersion.Size - goalSize - (currSize - goalSize);
				SetDeltaSizeRecurs((ContainerDataUnit)Parent(), deltaSize);
			}
		}

		private void SetDeltaSizeRecurs(ContainerDataUnit directory, long deltaSize)
		{
			while (directory != null)
			{
				directory.DeltaSize += deltaSize;
				directory = (ContainerDataUnit)directory.Parent();
			}
		}

		public override DateTime ModificationTime =>
			_currentVersion.DateTime;

		public override DataUnitVersion[] Versions()
		{
			if (_versions != null)
				return _versions;

			if (_versionsCount == 1 || parent == null)
			{
				_versions = new DataUnitVersion[1];
				_versions[0] = _currentVersion;
			}
			else
			{
				const string VERSIONS_ULTRA =
					"SELECT DISTINCT vlistpk, deltapk, fileDate, fileSize FROM Files WHERE fileName = ? AND folderId = ? ORDER BY fileDate DESC";

				// Rows come newest first, so index 0 is the latest version. The query matches
				// OriginalName, which falls back to Name, and sizes pass through KB().
				_versions = DB.DB.Recover().ExecuteReader(VERSIONS_ULTRA, OriginalName, parent.ID)
					.Select(row => new DataUnitVersion((string)row["vlistpk"], (string)row["deltapk"], Convert.ToDateTime(row["fileDate"]), ((long)row["fileSize"]).KB()))
					.ToArray();
			}

			return _versions;
		}

		public override int VersionsCount => _versionsCount;

		public override long Size
		{
			get
			{
				if (_currentVersion.Size != 0)
					return _currentVersion.Size;
				// A version of size zero reports 1024 instead.
				return 1024;
			}
		}

		public override bool Exists() => true;

		public string OriginalName => _originalName ?? Name;

		public override FileAttributes FileAttributes => throw new NotSupportedException();
	}
}
