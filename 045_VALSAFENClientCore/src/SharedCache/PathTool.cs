using System;
using System.IO;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.SharedCache
{
    /// <summary>
    /// Paths of the shared cache: a cached package is kept per account under its content hash.
    /// </summary>
    public static class PathTool
    {
        public static string GetSharedCacheTempFilePath(Account account, SharedCacheSettings settings)
        {
            return Path.Combine(settings.TempPath, account.Login + "_" + Guid.NewGuid().ToString("N") + ".tmp");
        }

        public static string GetSharedCacheFileFinalPath(Account account, string contentHash, SharedCacheSettings settings)
        {
            return Path.Combine(settings.CachePath, account.Login, contentHash);
        }
    }
}
