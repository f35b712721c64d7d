/*
 * Describes one cache file, which exposes its path, size and SHA-256 and can produce a DataUnit,
 * either as a full cache under a cancellation or as a delta against another ICacheFile.
 */
namespace DorbeVex.Client.Library.Core.Caching
{
    using VALSAFEN.Client.Core;
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;

    public interface ICacheFile
    {
        string Path { get; }
        string GetSha256();
        long Size { get; }

        DataUnit CreateCache( ICancellation cancellation );
        DataUnit CreateDelta( ICacheFile original );
    }
}
