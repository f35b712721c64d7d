/*
 * Lists a network container's child containers and computers, both returned as out arrays that are
 * assigned on any normal return.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaNetworkNavigator
    {
        [AllowedRole(Permission.ReadOnly)]
        void EnumNetwork(Guid container_id, out JalderiaNetworkContainerInfo[] containers,
            out JalderiaNetworkComputerInfo[] computers);
    }
}
