/*
 * A baseline cache file: it creates the cache under cancellation, checks it against a reference
 * SHA-256, and reports whether it needs deleting.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface IBaseLineCacheFile: ICacheFile
    {
        Domain.DataUnit CreateCache(ICancellation cancellation);

        bool CheckIntegrity(string referenceSha256);
        string CachePath { get; }

        bool IsNeedToDelete { get; }
    }
}
