/*
 * Adds network-specific members to a location: a local name, a comment, whether the item can be
 * addressed, and its NetworkItemType.
 */
using Jalderia.ObjectModel.ComputerEnvironment;
using Jalderia.Sdk.Directory;

namespace Jalderia.Sdk.FileSystem
{
    public interface INetworkItemInfo : ILocationItemInfo
    {
        // Properties

        string LocalName { get; }
        string Comment { get; }
        bool IsAddressable { get; }
        NetworkItemType ItemType { get; }

    }

}
