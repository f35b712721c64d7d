/*
 * Computes the byte size of the included folders and files, minus the sizes of excluded paths,
 * using the shared FileSystemCache. Calc runs a pass on the caller's thread. ReStartCalc loads the
 * lists from a protect manager and starts a background thread; if a pass is already running, it
 * only sets a flag, and that pass starts over. The total lives in one field that is updated
 * through Interlocked, so TotalSize can be read during a pass. Network enumeration errors are
 * retried while IsNeedRetry agrees; after it declines, later errors count as zero until the next
 * Calc or ReStartCalc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
	public abstract class FileSystemCacheCalcBase : Logged, IFileSystemCacheCalc
	{
		private IReadOnlyCollection<string> _directories = new List<string>();
		private IReadOnlyCollection<string> _files = new List<string>();
		/// <summary>
		/// Matching ignores case, and folder paths are compared with any trailing separator
		/// trimmed.
		/// </summary>
		private HashSet<string> _exclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly object _sync = new object();
		private Thread _calcThread;

		private bool _isRunning;
		/// <summary>
		/// ReStartCalc sets this while a pass runs; it is checked between items and per folder, so
		/// the pass stops early and the do loop repeats.
		/// </summary>
		private bool _needRestart;
		private long _totalSize;
		private bool _ignoreNetworkErrors;

		protected IProtectManager ProtectManager { get; private set; }

		/// <summary>
		/// Reports, whether calculation is in progress.
		/// </summary>
		public event Action<bool> OnRunning;

		public long Calc(List<string> folderList, List<string> filesList)
		{
			using (this.Operation())
			{
				// Each call clears the flag, so network errors are retried again.
				_ignoreNetworkErrors = false;
				_directories = Guard.AgainstNull(folderList, nameof(folderList));
				_files = Guard.AgainstNull(filesList, nameof(filesList));
				CalculateSize();

				return TotalSize();
			}
		}

		public void ReStartCalc(IProtectManager protectManager)
		{
			Guard.AgainstNull(protectManager, nameof(protectManager));
			lock (_sync)
			{
				_ignoreNetworkErrors = false;
				ProtectManager = protectManager;
				_directories = protectManager.IncludedDirs;
				_files = protectManager.IncludedFiles;

				_exclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (var exclusion in protectManager.Exclusions)
				{
					_exclusions.Add(exclusion);
				}
			}

			// The lists were already swapped under the lock, so a restarted pass reads the new
			// ones.
			if (IsRunning)
			{
				_needRestart = true;
				return;
			}

			if (_calcThread != null && _calcThread.IsAlive)
				_calcThread.Abort();

			_calcThread = new Thread(CalculateSize)
			{
				Name = "SC",
				IsBackground = true,
				CurrentCulture = Thread.CurrentThread.CurrentCulture,
				CurrentUICulture = Thread.CurrentThread.CurrentUICulture
			};
			_calcThread.Start();
		}

		/// <summary>
		/// Returns size of included folders.
		/// </summary>
		/// <returns>Size in bytes.</returns>
		public long TotalSize()
		{
			return Interlocked.Read(ref _totalSize);
		}

		private void CalculateSize()
		{
			using (this.Operation())
			{
				IsRunning = true;

				do
				{
					_needRestart = false;

					// Each pass resets the total, so a restarted pass does not build on partial
					// sums.
					Interlocked.Exchange(ref _totalSize, 0);
					AddItemsSize(_directories, CalculateFolderSize);
					AddItemsSize(_files, file => FileSystemCache.Instance.GetFileSize(file));
					// Exclusions are skipped on an interrupted pass, because the loop runs again
					// from zero.
					if (_needRestart)
						continue;

					string[] exclusions;
					lock (_sync)
					{
						exclusions = _exclusions.ToArray();
					}

					// Exclusions are summed as file sizes and subtracted once, after the items have
					// been summed without a restart.
					long removeTotalSize = exclusions.Sum(exclusion => CalculateWithRetry(() => FileSystemCache.Instance.GetFileSize(exclusion)));
					Interlocked.Add(ref _totalSize, -removeTotalSize);
				} while (_needRestart);

				IsRunning = false;
			}
		}

		/// <summary>
		///     Calculates items sizes, afterthat adds resulting sum to class field.
		/// </summary>
		/// <param name="calcFunc">Function, that takes one item and returns its size.</param>
		private void AddItemsSize(IEnumerable<string> items, Func<string, long> calcFunc)
		{
			foreach (string item in items)
			{
				// An early return leaves a partial total; the loop in CalculateSize decides
				// whether to start over.
				if (!IsRunning)
					return;

				if (_needRestart)
					return;

				Interlocked.Add(ref _totalSize, CalculateWithRetry(() => calcFunc(item)));
			}
		}

		/// <summary>
		/// Counts size of specified folder and all its subfolders.
		/// </summary>
		/// <param name="rootDir">Folder to count.</param>
		/// <returns>Total size of folder contents in bytes.</returns>
		private long CalculateFolderSize(string rootDir)
		{
			using (this.Operation())
			{
				long totalFilesSize = 0;

				var folders = new Queue<string>();
				// A directory separator is appended when PathUtils.IsDriveWithColon accepts the
				// path, before the walk begins.
				if (PathUtils.IsDriveWithColon(rootDir))
					rootDir = rootDir + Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar;
				folders.Enqueue(rootDir);

				// Breadth-first walk: each folder adds its own file sizes and queues its
				// subfolders from the cache.
				while (folders.Count > 0)
				{
					// This is checked for each dequeued folder, so a stop or restart interrupts
					// even a deep tree quickly.
					if (!IsRunning || _needRestart)
						return -1;

					string cur = folders.Dequeue();
					// Trimming lets "D:\Data\" match the exclusion "D:\Data", and it skips that
					// folder's whole subtree.
					if (_exclusions.Contains(cur.TrimEnd(System.IO.Path.DirectorySeparatorChar)))
						continue;

					totalFilesSize += FileSystemCache.Instance.GetFilesSizeOfFolder(cur);
					foreach (string folder in FileSystemCache.Instance.GetDirs(cur))
					{
						folders.Enqueue(folder);
					}
				}

				return totalFilesSize;
			}
		}
		
		/// <summary>
		/// Retries by recursion for as long as IsNeedRetry returns true.
		/// </summary>
		private T CalculateWithRetry<T>(Func<T> calculator)
		{
			try
			{
				return calculator();
			}
			catch (EnumerateNetworkFolderException)
			{
				if (_ignoreNetworkErrors)
					return default;

				if (IsNeedRetry())
					return CalculateWithRetry(calculator);

				// Once a retry is declined, later network errors return zero without asking again.
				_ignoreNetworkErrors = true;
				return default;
			}
		}

		protected abstract bool IsNeedRetry();

		public bool IsRunning
		{
			get { return _isRunning; }
			private set
			{
				// OnRunning fires only when the value actually changes.
				if (value == _isRunning)
					return;

				_isRunning = value;
				InvokeOnRunning(value);
			}
		}

		private void InvokeOnRunning(bool running)
		{
			OnRunning?.Invoke(running);
		}
	}
}
