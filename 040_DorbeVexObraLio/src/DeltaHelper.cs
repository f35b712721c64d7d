/*
 * Builds a binary delta between a cached baseline copy and a modified file by running xdelta3.exe
 * from the application folder, and removes the deltas afterwards. GetDelta skips the work when the
 * baseline is missing or its size is outside half to double the modified size. It copies a locked
 * modified file into a fresh temp folder, runs the tool and wraps the output in a DeltaFile keyed
 * by the cached cloud key. Each failure returns null. CleanupDeltas deletes each delta together
 * with its GUID folder.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Common;
using DorbeVex.Common.Logging;
using Operations.Logger;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio
{
	public static class DeltaHelper
	{
		private static readonly ILog _log = LogManager.GetLog(MethodInfo.GetCurrentMethod().DeclaringType);

		public static DeltaFile GetDelta(DataUnit modifiedUnit, Account account, string cachedBaselinePath, string cachePK)
		{
			var info = new FileInfo(cachedBaselinePath);
			var exists = info.Exists;

		    var baselineSize = 0L;
			if (exists)
			{
				baselineSize = info.Length;
			}
            
            // Example: a modified size of 1000 accepts baseline sizes from 500 to 2000, while 499
            // or 2001 returns null.
            var isTooSmall = baselineSize < modifiedUnit.Size / 2;
			var isTooBig = baselineSize > 2 * modifiedUnit.Size;

            if (!exists || isTooSmall || isTooBig)
            {
				return null;
            }

			var folder = GetTempFolderFor(account);
			var target = Path.Combine(folder, Guid.NewGuid().ToString("N"));
			var modified = CopyToTemp(modifiedUnit, folder);

			var process = new Process();
			process.StartInfo.CreateNoWindow = true;
			// Passes the baseline, modified and output paths in that order, each quoted so that
			// paths with spaces stay whole.
			process.StartInfo.Arguments = string.Format(@"""{0}"" ""{1}"" ""{2}""", cachedBaselinePath, modified, target);
			process.StartInfo.FileName = Path.Combine(ApplicationSettings.ApplicationFolder, "xdelta3.exe");
			process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			try
			{
				var start = DateTime.Now;
				process.Start();
				// Blocks with no timeout until the tool exits.
				process.WaitForExit();
				if (_log.IsInfoEnabled) _log.Info("Delta took {0}ms", (DateTime.Now - start).TotalMilliseconds);
				if (process.ExitCode != 0)
				{
					_log.Error("Delta process failed for {0} (exit code = {1}).", modifiedUnit.Path, process.ExitCode);
					return null;
				}
				if (!File.Exists(target))
				{
					_log.Error("Delta file not created for {0}", modifiedUnit.Path);
					return null;
				}

				var delta = new DeltaFile(target, modifiedUnit);
				// cachePK is the cloud key from the cache row. A non-numeric value makes
				// long.Parse throw, and the catch turns that into null.
				delta.ID = long.Parse(cachePK);
				return delta; 
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Failed to get delta for {0}", modifiedUnit.Path);
				return null;
			}
		}

		/// <summary>
		/// Returns the original path when the file can be opened for reading. Otherwise it returns
		/// a temp copy read through the unit's own stream, or the original path again if that copy
		/// fails.
		/// </summary>
		private static string CopyToTemp(DataUnit modifiedUnit, string folder)
		{
			var path = modifiedUnit.WeakPath;

			//if file->hashing is occuring while file is open, it will block backup
			if (IsOpen(path))
			{
				try
				{
					var tempPath = Path.Combine(folder, Guid.NewGuid().ToString("N"));
					using (var unitStream = modifiedUnit.OpenStream())
					using (var outStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
					{
						var buffer = new byte[1024 * 1024];
						int read;
						while ((read = unitStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							outStream.Write(buffer, 0, read);
						}
					}
					path = tempPath;
				}
				catch (Exception e)
				{
					_log.Error(e, "Had an issue copying the in-memory file to the temp folder");
				}                
			}

			return path;
		}

		/// <summary>
		/// Any IOException counts as open, including FileNotFoundException, so a missing file also
		/// reports true. Other exceptions propagate to the caller.
		/// </summary>
		private static bool IsOpen(string path)
		{
			try
			{
				using (File.OpenRead(path)) { }
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}

		/// <summary>
		/// Each call makes a new FolderTemp/guid/files folder, so separate deltas never share a
		/// folder.
		/// </summary>
		private static string GetTempFolderFor(Account account)
		{
			var folderTemp = UserSettings.Load(account.Login).FolderTemp;
			var folder = Path.Combine(folderTemp, Guid.NewGuid().ToString());
			var tempFolder = Path.Combine(folder, "files");
			if (!Directory.Exists(tempFolder))
			{
				Directory.CreateDirectory(tempFolder);
			}
			return tempFolder;
		}

		public static void CleanupDeltas(IEnumerable<DeltaFile> deltas)
		{
			foreach (var delta in deltas)
			{
				try
				{
					File.Delete(delta.Path);
                    var parent = Path.GetDirectoryName(delta.Path);
                    var grandparent = Path.GetDirectoryName(parent);
                    // The grandparent is the GUID folder from GetTempFolderFor, so any temp copy
                    // of the modified file goes with it. Per-delta failures are logged as warnings
                    // and the loop continues.
                    Directory.Delete(grandparent, recursive: true);
				}
				catch (Exception ex)
				{
					_log.Warn("Failed to remove delta file {0}", ex.Message);
				}
			}
		}
	}
}
