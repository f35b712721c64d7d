/*
 * A network share that leads into the file system. It enumerates directories, optionally filtered
 * by a pattern and by SearchOption depth, but it does not enumerate files or further containers.
 */
using System.Collections.Generic;

namespace Jalderia.Sdk.FileSystem
{
    public interface INetworkShareInfo : INetworkItemInfo, ILocationItemInfo
    {
        IEnumerable<IDirectoryInfo> EnumerateDirectories();
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern);
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, System.IO.SearchOption searchOption);
    }
}
