/*
 * Keeps RecoveryDirectoryInfo entries in memory, keyed case-insensitively by system name and
 * folder path, and hands out new ids from an AutoIncrementer seeded with the highest known folder
 * row id. CreateFolderOrGet and AddRecursive create any missing ancestors up to a root, so each
 * folder added that way has a parent id. New entries stay in the unsaved set until MarkAsSaved is
 * called. Each lookup stamps LastRequest with the cache's running time, and ClearUnused uses those
 * stamps to evict the least recently used saved entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public sealed class RecoveryDirectoryInfoCache : IDisposable
	{
		private readonly Stopwatch _lastCheckForCacheIsFull = new Stopwatch();
		private int CleanTo { get; }
		private readonly Dictionary<string, RecoveryDirectoryInfo> _cache = new Dictionary<string, RecoveryDirectoryInfo>(StringComparer.InvariantCultureIgnoreCase);
		private readonly HashSet<string> _unsavedItems = new HashSet<string>();
		private readonly Stopwatch _lifeTimeSw = new Stopwatch();
		private int CleanThreshold { get; }

		public RecoveryDirectoryInfoCache(long maxFolderRowId, int cleanThreshold = 50_000, int cleanTo = 10_000)
		{
			Guard.AgainstLessOrEqualsZerro(cleanThreshold, nameof(cleanThreshold));
			CleanThreshold = Guard.AgainstLessOrEquals(cleanThreshold, cleanTo, nameof(cleanThreshold));
			CleanTo = Guard.AgainstLessZerro(cleanTo, nameof(cleanTo));

			AutoIncrementer = new AutoIncrementer(maxFolderRowId);
			_lifeTimeSw.Start();
		}

		public IEnumerable<RecoveryDirectoryInfo> Folders => _cache.Values;
		public AutoIncrementer AutoIncrementer { get; }

		public IEnumerable<RecoveryDirectoryInfo> EnumerateUnsaved
		{
			get
			{
				foreach (var i in _unsavedItems)
				{
					// Each unsaved key is added only after its folder is in _cache, and
					// ClearUnused never evicts unsaved keys, so this lookup finds every one of
					// them.
					yield return _cache[i];
				}
			}
		}

		public RecoveryDirectoryInfo this[string sysName, string folderPath]
		{
			get
			{
				RecoveryDirectoryInfo folderInfo = _cache[RecoveryRecord.GenerateFolderKey(sysName, folderPath)];
				folderInfo.LastRequest = _lifeTimeSw.Elapsed;
				return folderInfo;
			}
		}

		public int Count => _cache.Count;

		public void Add(RecoveryDirectoryInfo folderInfo)
		{
			folderInfo.LastRequest = _lifeTimeSw.Elapsed;
			_cache.Add(folderInfo.Key, folderInfo);
		}

		public void AddRecursive(RecoveryDirectoryInfo folderInfo)
		{
			folderInfo.LastRequest = _lifeTimeSw.Elapsed;
			if (folderInfo.IsRoot)
				Add(folderInfo);
			else
			{
				var parentFolder = folderInfo;
				var currentFolderInfo = folderInfo;    // holds current checking folder
				while (true)
				{
					// Walks upward until the first ancestor that is already cached, then links the
					// last folder handled to it. For example, if only the grandparent is cached,
					// one parent is created with a new id; the folder points at that parent and
					// the parent points at the grandparent.
					if (_cache.TryGetValue(parentFolder.ParentKey, out parentFolder))
					{
						currentFolderInfo.ParentId = parentFolder.Id;
						break;
					}

					// A missing ancestor gets a fresh id and is marked unsaved so it is written
					// together with the folder. The walk also ends once a created ancestor is
					// itself a root.
					parentFolder = new RecoveryDirectoryInfo(currentFolderInfo.SysName, XPath.GetDirectoryName(currentFolderInfo.FolderPath), AutoIncrementer.GetNext());
					currentFolderInfo.ParentId = parentFolder.Id;
					Add(parentFolder);

					_unsavedItems.Add(parentFolder.Key);
					currentFolderInfo = parentFolder;

					if (parentFolder.IsRoot)
						break;
				}

				// The folder is added last, after its ParentId is set. Dictionary.Add throws if
				// its key is already cached.
				Add(folderInfo);
			}
		}

		public RecoveryDirectoryInfo CreateFolderOrGet(string sysName, string folderPath)
		{
			if (!TryGetValue(sysName, folderPath, out var folderInfo))
			{
				folderInfo = new RecoveryDirectoryInfo(sysName, folderPath, AutoIncrementer.GetNext());
				AddRecursive(folderInfo);
				_unsavedItems.Add(folderInfo.Key);
			}

			return folderInfo;
		}

		public IReadOnlyCollection<Tuple<string, string>> SelectUncached(params Tuple<string, string>[] folderKeysForCheck) => folderKeysForCheck.Where(item => !_cache.ContainsKey(RecoveryRecord.GenerateFolderKey(item.Item1, item.Item2))).ToArray();
		public bool Contains(string sysName, string folderPath) => _cache.ContainsKey(RecoveryRecord.GenerateFolderKey(sysName, folderPath));

		public bool TryGetValue(string sysName, string folderPath, out RecoveryDirectoryInfo folderInfo)
		{
			string key = RecoveryRecord.GenerateFolderKey(sysName, folderPath);
			if (_cache.TryGetValue(key, out folderInfo))
			{
				folderInfo.LastRequest = _lifeTimeSw.Elapsed;
				return true;
			}

			return false;
		}

		public void MarkAsSaved(string key)
		{
			if (_unsavedItems.Contains(key))
				_unsavedItems.Remove(key);
		}

		public void ClearUnused()
		{
			// Eviction starts only when saved entries exceed CleanThreshold. It then drops saved
			// entries in LastRequest order until CleanTo remain; with the defaults, 50,001 saved
			// entries shrink to 10,000.
			if (_cache.Count - _unsavedItems.Count > CleanThreshold)
			{
				// prevent removing unsaved items from cache
				var haveUnsavedItem = _unsavedItems.Any();
				var olderItems = _cache.Where(item => !haveUnsavedItem || !_unsavedItems.Contains(item.Key)).OrderBy(item => item.Value.LastRequest).ToArray();
				if (olderItems.Length > CleanTo)
				{
					foreach (var item in olderItems.Take(olderItems.Length - CleanTo))
						_cache.Remove(item.Key);
				}
			}
		}

		public void Dispose()
		{
			_cache.Clear();
			_unsavedItems.Clear();
			_lastCheckForCacheIsFull.Stop();
			_lifeTimeSw.Stop();
			GC.Collect(GC.MaxGeneration);
		}
	}
}
