using Alphaleonis.Win32.Filesystem;
using System;
using System.Reflection;
using Operations.Logger;
using DorbeVex.Client.Library.Core.Backup;
using System.Threading.Tasks;
using System.Threading;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;

namespace DorbeVex.Client.Library.Core.Caching
{
	/// <summary>
	/// Deletes cache files locally or through a network connection, falling back to a background
	/// retry when the first delete throws.
	/// </summary>
	public class CacheFileRemover : IFileRemover
	{
		private readonly INetworkManager _networkManager;

		public CacheFileRemover(INetworkManager networkManager)
		{
			Guard.AgainstNull(networkManager, "networkManager");
			_networkManager = networkManager;
		}

		private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

		public void DeleteFile(string path)
		{
			string localPath = path;
			if (Log.IsDebugEnabled)
			{
				Log.Debug("FileDeleter delete: {0}", localPath);
			}

			if (!PathUtils.IsLocal(localPath))
			{
				// A non-local path with no known connection is only logged and not deleted.
				var netCon = _networkManager.GetNetConnection(localPath);

				if (netCon != null)
				{
					try
					{
						_networkManager.OpenNetConnection(netCon);
					}
					catch (Exception e)
					{
						// If the connection can't be opened the delete is given up, without any
						// retry.
						Log.Warn("Could not remove cache file {0}, for '{1}'. Error: '{2}'", netCon.RemoteName, localPath, e.Message);
						return;
					}
					try
					{
						// The local path is mapped to its remote form through the connection
						// before deleting.
						File.Delete(netCon.GetRemotePathFrom(localPath));
					}
					catch
					{
						// Spinning a new thread to delete the cache when it fails because we tried to delete our own file
						// And as a fire and forget
						Task.Run(() => DoTryDeleteFile(localPath));
					}
				}
				else
				{
					Log.Warn("Cannot remove cached file as no net con exists for it: {0}", localPath);
				}
			}
			else
			{
				try
				{
					File.Delete(localPath);
				}

				catch
				{
					// Spinning a new thread to delete the cache when it fails because we tried to delete our own file
					// And as a fire and forget
					Task.Run(() => DoTryDeleteFile(localPath));
				}
			}
		}

		private void DoTryDeleteFile(string localPath)
		{
			const int attempts = 3;
			// The loop starts at 1 and stops below 3, so there are two retries, after 250 ms and
			// then 500 ms; after the second failure the file is left.
			for (int i = 1; i < attempts; i++)
			{
				try
				{
					Thread.Sleep(250 * i);
					File.Delete(localPath);
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to delete cache file, attempt {0}".F(i));
					continue;
				}
				break;
			}
		}
	}
}
