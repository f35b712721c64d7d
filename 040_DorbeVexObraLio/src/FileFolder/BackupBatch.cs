/*
 * Collects data units for a backup pass: Add queues units for analysis, AddToUpload appends each
 * unit to both the current and accumulated upload lists, and ClearCurrent empties the current list
 * and analysis queue while the accumulated list keeps growing. IsTimeToBackup judges readiness
 * only from the accumulated list.
 */
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.FileFolder
 {
	public class BackupBatch
	{
		private bool isLast;
		private readonly List<DataUnit> itemsToAnalyze = new List<DataUnit>();

		public BackupBatch()
		{
		}

		public Items BatchAccumulated { get; } = new Items();
		public Items BatchCurrent { get; } = new Items();
		public IReadOnlyCollection<DataUnit> ItemsToAnalyze => itemsToAnalyze;

		public bool IsLast
		{
			get => isLast;
			set => isLast = value;
		}

		/// <summary>
		/// Returns true when IsLast is set, when the accumulated count reaches the threshold times
		/// threads minus one (one thread counts as one), when maxThreadCount units reach
		/// maxPackageSize, or when the total size reaches maxPackageSize times threads. For
		/// example, a threshold of 10 with 4 threads needs 30 units.
		/// </summary>
		public bool IsTimeToBackup(int batchCountThreshold, int maxThreadCount, long maxPackageSize)
		{
			if (!IsLast)
			{
				if (BatchAccumulated.ToUpload.Count < batchCountThreshold * (maxThreadCount > 1 ? (maxThreadCount - 1) : maxThreadCount)
				&& BatchAccumulated.GetLargeUnitsCount(maxPackageSize) < maxThreadCount)
				{
					return BatchAccumulated.GetToUploadSize() >= maxPackageSize * maxThreadCount;
				}
			}

			return true;
		}

		public bool IsEmpty => !itemsToAnalyze.Any() && BatchAccumulated.IsEmpty && BatchCurrent.IsEmpty;

		public void Add(IReadOnlyCollection<DataUnit> units)
		{
			itemsToAnalyze.AddRange(units);
		}

		public void AddToUpload(IEnumerable<DataUnit> units)
		{
			foreach (DataUnit unit in units)
			{
				BatchCurrent.AddToUpload(unit);
				BatchAccumulated.AddToUpload(unit);
			}
		}

		public void ClearCurrent()
		{
			BatchCurrent.Clear();
			itemsToAnalyze.Clear();
		}

		public class Items
		{
			private readonly List<DataUnit> toUpload = new List<DataUnit>();

			public Items()
			{
			}

			public IReadOnlyCollection<DataUnit> ToUpload => toUpload;

			public void AddToUpload(DataUnit unit)
			{
				toUpload.Add( unit );
			}

			public long GetToUploadSize()
			{
				return toUpload.Sum(e => e.Size);
			}

			/// <summary>
			/// Counts units whose size is at least minUnitSize.
			/// </summary>
			public int GetLargeUnitsCount(long minUnitSize)
			{
				return toUpload.Count(e => e.Size >= minUnitSize);
			}

			public void Clear()
			{
				toUpload.Clear();
			}

			public bool IsEmpty => !toUpload.Any();
		}
	}
}
