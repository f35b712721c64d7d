/*
 * A network item that can hold other items; it enumerates both the nested containers and the
 * shares beneath it.
 */
using System.Collections.Generic;

namespace Jalderia.Sdk.FileSystem
{
    public interface INetworkContainerInfo : INetworkItemInfo, ILocationItemInfo
    {
        IEnumerable<INetworkContainerInfo> EnumerateNetworkContainers();
        IEnumerable<INetworkShareInfo> EnumerateNetworkShares();
    }
}
