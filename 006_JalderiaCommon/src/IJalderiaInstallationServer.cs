/*
 * Reports a version string for a given product on a given computer.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaInstallationServer
    {
        [AllowedRole(Permission.ReadOnly)]
        string GetVersion(Guid computerId, Guid productId);
    }
}
