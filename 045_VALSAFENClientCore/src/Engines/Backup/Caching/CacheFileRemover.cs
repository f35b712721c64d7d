/*
 * Deletes cache files by path. Only files with no extension or a .bh extension are deleted, and
 * others are logged and left. A path that is not local needs a registered network connection,
 * which is opened and used to map the path to its remote form, and a failed open or a missing
 * connection leaves the file in place. A failed delete is retried in the background after short
 * delays.
 */
using System;
using System.Reflection;

using Alphaleonis.Win32.Filesystem;

using Operations.Logger;

using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using AFile = Alphaleonis.Win32.Filesystem.File;
using System.Threading.Tasks;
using System.Threading;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class CacheFileRemover : IFileRemover
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly INetworkManager _networkManager;

        public CacheFileRemover(INetworkManager networkManager) {
            Guard.AgainstNull(networkManager, "networkManager");
            _networkManager = networkManager;
        }

        public void DeleteFile(string path)
        {
            var extn = Path.GetExtension(path);
            // E.g. cache.bh and cache are deleted, while report.docx is skipped.
            if (!string.IsNullOrEmpty(extn) && extn != ".bh")
            {
                Log.Debug("Skipping file [{0}] deletion because it is not a temp file.", path);
                return;
            }
            
            Log.Debug("Deleting [{0}]", path);
            
            if (!path.IsLocal())
            {
                var nCom = _networkManager.GetNetConnection(path);
                if (nCom != null)
                {
                    try
                    {
                        // An open failure is logged as a warning and the file is kept, so a share
                        // outage does not throw out of DeleteFile.
                        _networkManager.OpenNetConnection(nCom);
                    }
                    catch (Exception exc)
                    {
                        Log.Warn("Cannot open net share connection [{0}]. Cache file [{1}] will not be deleted. {2}",
                            nCom.RemoteName, path, exc.Message);
                        return;
                    }
                
                    try
                    {
                        AFile.Delete(nCom.GetRemotePathFrom(path));
                    }
                    catch
                    {
                        // The retry runs on a thread-pool task with the path as passed in, and
                        // DeleteFile returns without waiting for it.
                        Task.Run(() => SafeDeleteFile(path));
                    }
                }
                else
                {
                    Log.Warn("Failed to find NetConnection for [{0}]. Skipping file.", path);
                }
            }
            else
            {
                try
                {
                    AFile.Delete(path);
                }
                catch
                {
                    Task.Run(() => SafeDeleteFile(path));                  
                }
            }
        }

        private void SafeDeleteFile(string path)
        {
            // i takes the values 1 and 2, so there are two more attempts, after 250 ms and then
            // 500 ms; the loop stops at the first success, and errors are only logged.
            for (int i = 1; i < 3; i++)
            {
                try
                {
                    Thread.Sleep(250 * i);
                    AFile.Delete(path);
                    break;
                }
                catch (Exception e)
                {
                    Log.Error(e, $"attempt: {i}");
                    continue;
                }
            }

        }
    }
}
