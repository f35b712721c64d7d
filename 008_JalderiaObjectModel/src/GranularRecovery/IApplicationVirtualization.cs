/*
 * Declares starting and stopping application virtualization, and both members require AgentMain.
 * Start takes storage, catalog and session ids, an Esx VM location and parameters. Stop takes only
 * the session id, which links it to the earlier Start call.
 */
using System;
using System.Runtime.Remoting.Messaging;

using Jalderia.Common;
using Jalderia.Common.GranularRecovery;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.GranularRecovery
{
    [RemotingShareInterface]
    public interface IApplicationVirtualization
    {
        [AllowedRole(Permission.AgentMain)]
        Task StartVirtualization(Guid storageId,
                      Guid catalogId,
                      Guid sessionId,
                      JalderiaEsxVmLocation location,
                      ApplicationVirtualizationParams param);

        [AllowedRole(Permission.AgentMain)]
        Task StopVirtualization(Guid sessionId);
    }
}
