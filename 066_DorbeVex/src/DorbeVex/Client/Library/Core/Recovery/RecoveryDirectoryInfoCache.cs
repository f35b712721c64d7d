namespace DorbeVex.Client.Library.Core.Recovery
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Alphaleonis.Win32.Filesystem;
	using VALSAFEN.Client.Core.Engines.Domain;
	using VALSAFEN.Client.Core.Engines.Recovery;
	using VALSAFEN.SharedEverywhere;
	using DorbeVex.Client.Library.Tools;
	using Path = Alphaleonis.Win32.Filesystem.Path;

	/// <summary>
	/// Represents a recovery folders metadata cache.
	/// </summary>
	public sealed class RecoveryDirectoryInfoCache : IDisposable
	{
		/// <summary>
		/// The cleanup watcher.
		/// </summary>
		private readonly System.Diagnostics.Stopwatch cleanupWatcher = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// The clean to
		/// </summary>
		private readonly int cleanTo;

		/// <summary>
		/// The folders metadata cache.
		/// </summary>
		private readonly Dictionary<string, RecoveryDirectoryInfo> folders = new Dictionary<string, RecoveryDirectoryInfo>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// The folders to be saved cache.
		/// </summary>
		private readonly HashSet<string> foldersToBeSaved = new HashSet<string>();

		/// <summary>
		/// The memory use watcher.
		/// </summary>
		private readonly System.Diagnostics.Stopwatch memoryUseWatcher = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// Initializes a new instance of the <see cref="RecoveryDirectoryInfoCache"/> class.
		/// </summary>
		/// <param name="maxFolderRowId">tThe last folder identifier in cache.</param>
		/// <param name="cleanThreshold">The threshold, when cleanup would start.</param>
		/// <param name="cleanTo">The threshold when cleanup would stop.</param>
		public RecoveryDirectoryInfoCache(long maxFolderRowId, int cleanThreshold = 50000, int cleanTo = 10000)
		{
			// The threshold must be positive and is checked against cleanTo, so trimming always
			// has room to remove entries.
			Guard.AgainstLessOrEqualsZerro(cleanThreshold, LogMessages.Library_RecoveryDirectoryInfoCache_CleanupThreshold);
			this.CleanupThreshold = Guard.AgainstLessOrEquals(cleanThreshold, cleanTo, LogMessages.Library_RecoveryDirectoryInfoCache_CleanupThreshold);
			this.cleanTo = Guard.AgainstLessZerro(cleanTo, LogMessages.Library_RecoveryDirectoryInfoCache_CleanTo);
			// Folder ids are predicted from maxFolderRowId, so unsaved entries can be linked by id
			// before they are inserted.
			this.AutoIncrementer = new AutoIncrementer(maxFolderRowId);
			// The running stopwatch is the clock for LastRequest, which orders entries for
			// trimming.
			this.memoryUseWatcher.Start();
		}

		/// <summary>
		/// Gets the threshold, when cleanup would start.
		/// </summary>
		private int CleanupThreshold { get; }

		/// <summary>
		/// Gets the folder info objects.
		/// </summary>
		public IEnumerable<RecoveryDirectoryInfo> Folders => this.folders.Values;

		/// <summary>
		/// Gets the autoincrementer class instance.
		/// The autoincrementer is used to predict row identifier (folderId) in SQLite for recovery system.
		/// </summary>
		public AutoIncrementer AutoIncrementer { get; }

		/// <summary>
		/// Gets the items which are not in sqlite yet.
		/// </summary>
		public IEnumerable<RecoveryDirectoryInfo> EnumerateUnsaved
		{
			get
			{
				foreach (var folderKey in this.foldersToBeSaved)
				{
					// Every unsaved key is also in folders, because ClearUnused never evicts
					// unsaved entries.
					yield return this.folders[folderKey];
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="RecoveryDirectoryInfo"/> with the specified sys name and folder path.
		/// </summary>
		/// <param name="sysName">System name - the name of the vault folder <see cref="RecoveryFilter.RootFolders"/>.</param>
		/// <param name="folderPath">Absolute path of the folder.</param>
		/// <returns>The folder info which corresponds to provided <paramref name="sysName"/> and <paramref name="folderPath"/>.</returns>
		public RecoveryDirectoryInfo this[string sysName, string folderPath]
		{
			get
			{
				var key = RecoveryRecord.GenerateFolderKey(sysName, folderPath);
				// Throws KeyNotFoundException for a missing folder; TryGetValue avoids that. A
				// successful read refreshes LastRequest.
				var result = this.folders[key];
				result.LastRequest = this.memoryUseWatcher.Elapsed;
				return result;
			}
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		public int Count => this.folders.Count;

		/// <summary>
		/// Adds the specified folder info.
		/// </summary>
		/// <param name="folderInfo">The folder info.</param>
		public void Add(RecoveryDirectoryInfo folderInfo)
		{
			folderInfo.LastRequest = this.memoryUseWatcher.Elapsed;
			// A duplicate key throws; keys are compared case-insensitively.
			this.folders.Add(folderInfo.Key, folderInfo);
		}

		/// <summary>
		/// Adds the recursive.
		/// </summary>
		/// <param name="folderInfo">The folder info.</param>
		public void AddRecursive(RecoveryDirectoryInfo folderInfo)
		{
			// Walks up the path, creating each missing ancestor with a new id, queuing it for
			// saving and linking the child's ParentId. It stops at the first cached ancestor or at
			// a root.
			folderInfo.LastRequest = this.memoryUseWatcher.Elapsed;
			if (folderInfo.IsRoot)
			{
				this.Add(folderInfo);
				return;
			}

			var parent = folderInfo;
			var current = folderInfo;

			do
			{
				if (!this.folders.TryGetValue(parent.ParentKey, out parent))
				{
					parent = new RecoveryDirectoryInfo(current.SysName, XPath.GetDirectoryName(current.FolderPath), this.AutoIncrementer.GetNext(), -1L);
					current.ParentId = parent.Id;
					this.Add(parent);
					this.foldersToBeSaved.Add(parent.Key);
					current = parent;
				}
				else
				{
					current.ParentId = parent.Id;
					break;
				}
			}
			while (!parent.IsRoot);

			// The folder itself is not queued for saving here; CreateFolderOrGet does that.
			this.Add(folderInfo);
		}

		/// <summary>
		/// Creates the folder or gets it.
		/// </summary>
		/// <param name="sysName">Name of the system.</param>
		/// <param name="folderPath">The folder path.</param>
		/// <returns>Folder info for the specified values.</returns>
		public RecoveryDirectoryInfo CreateFolderOrGet(string sysName, string folderPath)
		{
			RecoveryDirectoryInfo folderInfo;
			if (!this.TryGetValue(sysName, folderPath, out folderInfo))
			{
				folderInfo = new RecoveryDirectoryInfo(sysName, folderPath, this.AutoIncrementer.GetNext(), -1L);
				this.AddRecursive(folderInfo);
				// Queued after its ancestors, which AddRecursive has already queued.
				this.foldersToBeSaved.Add(folderInfo.Key);
			}

			return folderInfo;
		}

		/// <summary>
		/// Selects the keys which are not in cache.
		/// </summary>
		/// <param name="folderKeysForCheck">The folder metadata keys for check.</param>
		/// <returns>The folder metadata keys which are missing in cache.</returns>
		public IReadOnlyCollection<Tuple<string, string>> SelectUncached(params Tuple<string, string>[] folderKeysForCheck)
		{
			// Returns the uncached pairs in input order without touching LastRequest.
			var uncachedFolders =
				folderKeysForCheck
					.Where(c => !this.folders.ContainsKey(RecoveryRecord.GenerateFolderKey(c.Item1, c.Item2))).ToArray();
			return uncachedFolders;
		}

		/// <summary>
		/// Determines whether the specified sys name contains key.
		/// </summary>
		/// <param name="sysName">System name - the name of the vault folder <see cref="RecoveryFilter.RootFolders"/>.</param>
		/// <param name="folderPath">Absolute path of the folder.</param>
		/// <returns>A value indicating whether the folder info with specified parameters exists in cache.</returns>
		public bool Contains(string sysName, string folderPath)
		{
			return this.folders.ContainsKey(RecoveryRecord.GenerateFolderKey(sysName, folderPath));
		}

		/// <summary>
		/// Tries to get the <see cref="RecoveryDirectoryInfo"/> with the specified system name and folder path..
		/// </summary>
		/// <param name="sysName">System name - the name of the vault folder <see cref="RecoveryFilter.RootFolders"/>.</param>
		/// <param name="folderPath">Absolute path of the folder.</param>
		/// <param name="folderInfo">The folder info object.</param>
		/// <returns>A value indicating whether the folder info with given parameters was found.</returns>
		public bool TryGetValue(string sysName, string folderPath, out RecoveryDirectoryInfo folderInfo)
		{
			var key = RecoveryRecord.GenerateFolderKey(sysName, folderPath);
			if (this.folders.TryGetValue(key, out folderInfo))
			{
				folderInfo.LastRequest = this.memoryUseWatcher.Elapsed;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Marks as saved the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		public void MarkAsSaved(string key)
		{
			if (this.foldersToBeSaved.Contains(key))
			{
                this.foldersToBeSaved.Remove(key);
			}
		}

		/// <summary>
		/// Clears the unused cache.
		/// </summary>
		public void ClearUnused()
		{
			// Only saved entries count toward the threshold, and unsaved ones are never evicted.
			// With 60000 entries of which 5000 are unsaved, 55000 > 50000, so the 45000 oldest
			// saved entries are removed and 10000 remain.
			if (this.folders.Count - this.foldersToBeSaved.Count > this.CleanupThreshold)
			{
				// When nothing is unsaved, the per-entry Contains check is skipped.
				bool any = this.foldersToBeSaved.Any();
				var ordered =
					this.folders
						.Where(c => !any || !this.foldersToBeSaved.Contains(c.Key))
						.OrderBy(c => c.Value.LastRequest)
						.ToArray();
				if (ordered.Length > this.cleanTo)
				{
					foreach (var folders in ordered.Take(ordered.Length - this.cleanTo))
					{
						this.folders.Remove(folders.Key);
					}
				}
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.folders.Clear();
			this.foldersToBeSaved.Clear();
			this.cleanupWatcher.Stop();
			this.memoryUseWatcher.Stop();
			// A full collection is forced after the cache is emptied.
			GC.Collect(GC.MaxGeneration);
		}
	}
}
