/*
 * Creates baseline and delta cache files. The two-key forms take a pk (and a path or SHA-256),
 * while the single-argument baseline overload takes only the target.
 */
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface ICacheFactory
    {
        IBaseLineCacheFile NewCacheFile(DataUnit target, string path, long pk);
        IBaseLineCacheFile NewCacheFile(DataUnit target);

        IDeltaCacheFile NewDeltaFile(DataUnit target, string sha256, long pk);
    }
}
