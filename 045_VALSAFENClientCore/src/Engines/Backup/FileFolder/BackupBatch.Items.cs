/*
 * Holds a list of data units queued for upload, with helpers that sum their sizes, count units at
 * or above a size threshold, clear the list and report emptiness.
 */
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
	public partial class BackupBatch
	{
		public class Items
		{
			private readonly List<DataUnit> _toUpload = new List<DataUnit>();
			public IReadOnlyCollection<DataUnit> ToUpload { get { return _toUpload; } }
			public void AddToUpload(DataUnit unit)
			{
				_toUpload.Add(unit);
			}

			public long GetToUploadSize()
			{
				return _toUpload.Sum(item => item.Size);
			}

			public int GetLargeUnitsCount(long minUnitSize)
			{
				return _toUpload.Count(item => item.Size >= minUnitSize);
			}

			public void Clear()
			{
				_toUpload.Clear();
			}

			public bool IsEmpty { get { return !_toUpload.Any(); } }
		}
	}
}
