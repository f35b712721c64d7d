/*
 * Mounts virtual disk streams at an NFS path under a session id, then unmounts or remounts by that
 * same id. Only session enumeration carries AgentMain.
 */
using System;
using System.Collections.Generic;

using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.NfsServer
{
    [RemotingShareInterface]
    public interface INfsServerManager
    {
        void Mount(Guid storageId, Guid catalogId, Guid sessionId, string nfsPath, IEnumerable<VirtualDiskStreamInfo> virtualDiskStreams);

        void Unmount(Guid sessionId);

        void Remount(Guid sessionId);

        [AllowedRole(Permission.AgentMain)]
        IEnumerable<NfsServerSessionInfo> EnumerateSessions();
    }
}
