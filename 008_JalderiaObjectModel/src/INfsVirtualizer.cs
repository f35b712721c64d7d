/*
 * Lists virtualization sessions through one read-tagged remote call returning VirtualizationInfo
 * items.
 */
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.Esx.Agent;

namespace Jalderia.ObjectModel
{
    [RemotingShareInterface]
    public interface INfsVirtualizer
    {
        [AllowedRole(Permission.Read)]
        IEnumerable<VirtualizationInfo> EnumerateSessions();

    }
}
