/*
 * The common shape of a cache file: a path, a size, and a SHA-256 obtained through a method rather
 * than a property.
 */
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface ICacheFile
    {
        string Path { get; }

        string GetSha256();

        long Size { get; }
    }
}
