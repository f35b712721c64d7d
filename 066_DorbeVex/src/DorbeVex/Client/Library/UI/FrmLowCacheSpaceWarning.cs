using System.IO;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The warning that the cache drive is short of room for the backup set. LowCache tells the
    /// backup set step whether to show it: the local cache keeps a copy of the set unless the
    /// account never caches, so the set must fit in the cache drive's free space.
    /// </summary>
    public class FrmLowCacheSpaceWarning : Form
    {
        public static bool LowCache(CacheLevel cacheLevel, long backupsetSize, string cacheDriveRoot)
        {
            if (cacheLevel == CacheLevel.Never || string.IsNullOrEmpty(cacheDriveRoot))
                return false;
            return new DriveInfo(cacheDriveRoot).AvailableFreeSpace < backupsetSize;
        }
    }
}
