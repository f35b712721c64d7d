/*
 * A cache file that builds a delta DataUnit against a given baseline cache file.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface IDeltaCacheFile : ICacheFile
    {
        Domain.DataUnit CreateDelta(IBaseLineCacheFile original);
    }
}
