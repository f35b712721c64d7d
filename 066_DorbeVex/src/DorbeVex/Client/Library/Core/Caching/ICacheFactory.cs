/*
 * Creates ICacheFile instances for a DataUnit in three ways: from a path and a long key, from the
 * unit alone, or as a delta file identified by a SHA-256 string and key.
 */
namespace DorbeVex.Client.Library.Core.Caching
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;

    public interface ICacheFactory
    {
        ICacheFile NewCacheFile( DataUnit target, string path, long pk );
        ICacheFile NewCacheFile( DataUnit target );
        ICacheFile NewDeltaFile( DataUnit target, string sha256, long pk );
    }
}
