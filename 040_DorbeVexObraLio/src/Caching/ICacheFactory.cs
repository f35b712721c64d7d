using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Caching
{
    /// <summary>
    /// Factory for cache files (incrementals, wideDeltas and softLinks).
    /// </summary>
    public interface ICacheFactory
    {
        /// <summary>
        /// Builds a cache file for the target at the given path; the caller supplies the key passed
        /// as pk.
        /// </summary>
        ICacheFile NewCacheFile(DataUnit target, string path, long pk);

        ICacheFile NewCacheFile(DataUnit target);

        /// <summary>
        /// The sha256 identifies the content that the delta is made against.
        /// </summary>
        ICacheFile NewDeltaFile(DataUnit target, string sha256, long pk);
    }

    /// <summary>
    /// Abstracts the cache.
    /// Contains methods that prepares the cache (computing Sha256 or Delta), and a method to create the cache file.
    /// CacheService (from module DorbeVexMgr) uses an ICacheFile to create a cacheFile.
    /// NOTE: the method to create the cacheFile signature changed, since the SHA-256 could be computed while reading the file
    /// the creation process is synchronous and the CacheService needs to keep the connection (pipe) open.
    /// 
    /// Links:
    /// - ICacheFilter
    /// - ICacheFactory
    /// - IFileRemover
    /// </summary>
    public interface ICacheFile
    {
        string Path { get; }

        /// <summary>
        /// The hash may be computed while the file is read, so callers should read it only after
        /// CreateCache has run.
        /// </summary>
        string GetSha256();

        long Size { get; }

        /// <summary>
        /// Create a cache with an incremental
        /// (External dependency: UnitStream created by the target unit)
        /// </summary>
        /// <param name="cancellation">The cancellation object used to cancel the task.</param>
        /// <returns>An enriched version of the original unit.</returns>
        DataUnit CreateCache(ICancellation cancellation);

        /// <summary>
        /// Create a wide delta or hardlink with current file as reference
        /// </summary>
        /// <param name="original">The original cache file to make the delta based on or null for a lightweight cache file.</param>
        /// <returns>An enriched version of the original unit.</returns>
        DataUnit CreateDelta(ICacheFile original);
    }

    /// <summary>
    /// Interface to remove cache files from the cache folder.
    /// 
    /// Links:
    /// - ICacheFile
    /// - ICacheFilter
    /// - ICacheFactory
    /// </summary>
    public interface IFileRemover
    {
        /// <summary>
        /// Takes a path inside the cache folder.
        /// </summary>
        void DeleteFile(string path);
    }
}
