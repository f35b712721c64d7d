/*
 * Collects the distinct names of items affected by one backup-scope error, keyed
 * case-insensitively. Adding "C:\A" and then "c:\a" leaves one entry, so Count is 1, and the
 * stored value is the latest spelling. GetAffectedItems returns a copied array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
	public class FailedItemsDetails
	{
		private readonly ConcurrentDictionary<string, string> _affectedItems = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public int BackupScopeErrorId { get; }

		public int Count => _affectedItems.Count;

		public FailedItemsDetails(int backupScopeIdentity)
		{
			BackupScopeErrorId = backupScopeIdentity;
		}

		public IReadOnlyCollection<string> GetAffectedItems()
		{
			return _affectedItems.Values.ToArray();
		}

		public void AddAffectedItem(string item)
		{
			_affectedItems[item] = item;
		}

		public bool Contains(string item)
		{
			return _affectedItems.ContainsKey(item);
		}
	}
}
