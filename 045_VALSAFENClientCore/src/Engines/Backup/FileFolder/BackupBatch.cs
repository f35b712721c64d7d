/*
 * Gathers data units for a backup pass. Units wait in ItemsToAnalyze, and each unit chosen for
 * upload goes to both the per-round BatchCurrent and the running BatchAccumulated. ClearCurrent
 * resets only the round.
 */
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
	public partial class BackupBatch
	{
		private readonly List<DataUnit> _itemsToAnalyze = new List<DataUnit>();

		public IReadOnlyCollection<DataUnit> ItemsToAnalyze { get { return _itemsToAnalyze; } }
		public bool IsLast { get; set; }
		public Items BatchAccumulated { get; } = new Items();
		public Items BatchCurrent { get; } = new Items();

		/// <summary>
		/// True on the last batch or when the accumulated count reaches the threshold times one
		/// fewer thread, so 50 with 4 threads needs 150 and 1 thread needs 50; also true when
		/// enough units each reach package size, or when their total reaches one package per
		/// thread.
		/// </summary>
		public bool IsTimeToBackup(int batchCountThreshold, int maxThreadCount, long maxPackageSize)
		{
			return IsLast
				|| BatchAccumulated.ToUpload.Count >= (batchCountThreshold * (maxThreadCount > 1 ? maxThreadCount - 1 : maxThreadCount))
				|| BatchAccumulated.GetLargeUnitsCount(maxPackageSize) >= maxThreadCount
				|| BatchAccumulated.GetToUploadSize() >= maxPackageSize * maxThreadCount;
		}

		public bool IsEmpty { get { return !_itemsToAnalyze.Any() && BatchAccumulated.IsEmpty && BatchCurrent.IsEmpty; } }

		public void Add(IReadOnlyCollection<DataUnit> units)
		{
			_itemsToAnalyze.AddRange(units);
		}

		public void AddToUpload(IEnumerable<DataUnit> units)
		{
			foreach (var unit in units)
			{
				BatchCurrent.AddToUpload(unit);
				BatchAccumulated.AddToUpload(unit);
			}
		}

		public void ClearCurrent()
		{
			BatchCurrent.Clear();
			_itemsToAnalyze.Clear();
		}
	}
}
