/*
 * Splits locked files into groups whose total size stays within the configured snapshot limit.
 * Files are sorted by size first so that small files pack together, and a negative limit means no
 * limit.
 */
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.ObraLio.Contracts;
using System;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
	public class LockedFilesEnumerator : ILockedFilesEnumerator
	{
		private readonly IReadOnlyCollection<DataUnit> _lockedFiles;

		public LockedFilesEnumerator(IReadOnlyCollection<DataUnit> lockedFiles)
		{
			_lockedFiles = Guard.AgainstNull(lockedFiles, "lockedFiles").OrderBy(item => item.Size).ToArray();
		}

		public IEnumerable<IReadOnlyCollection<DataUnit>> Enumerate()
		{
			var volume = new List<DataUnit>();
			long limit = Config.Instance.MaxVssSnapshotSizeBytes >= 0 ? Config.Instance.MaxVssSnapshotSizeBytes : long.MaxValue;
			var current = 0L;

			foreach (var unit in _lockedFiles)
			{
				// With limit 100 and sizes 40, 50, 120, this yields [40, 50] then [120]. The first
				// group is empty if the smallest file exceeds the limit, and no files yields one
				// empty group.
				if (current + unit.Size <= limit)
				{
					volume.Add(unit);
					current += unit.Size;
				}
				else
				{
					yield return volume;

					volume = new List<DataUnit> { unit };
					current = unit.Size;
				}
			}

			yield return volume;
		}
	}
}
