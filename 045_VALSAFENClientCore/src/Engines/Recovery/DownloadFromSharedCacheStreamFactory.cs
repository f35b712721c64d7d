/*
 * Serves every recovery download from one local cache file opened read-only, whatever URL is asked
 * for.
 */
using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class DownloadFromSharedCacheStreamFactory : IDownloadStreamFactory
    {
        public string CacheFilePath { get; }

        public DownloadFromSharedCacheStreamFactory(string cacheFilePath)
        {
            // A null or empty path is rejected when the factory is built.
            CacheFilePath = Guard.AgainstNullOrEmpty(cacheFilePath, nameof(cacheFilePath));
        }

        public Stream GetDownloadStream(string url)
        {
            // The URL is ignored; each call opens a new stream, which the caller disposes.
            return Alphaleonis.Win32.Filesystem.File.OpenRead(CacheFilePath);
        }

        public bool IsFromCache => true;
    }
}
