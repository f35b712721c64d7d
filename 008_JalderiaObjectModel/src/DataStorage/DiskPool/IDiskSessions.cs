/*
 * Maps backup sessions to the pool disks that hold them, so callers can find a session's disk and
 * check its state.
 */
using System;
using System.Collections.Generic;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.DataStorage.DiskPool
{
    public interface IDiskSessions
    {
        [AllowedRole(Permission.Read)]
        bool GetDiskBySessionId(Guid sessionId, out Disk disk);

        [AllowedRole(Permission.Read)]
        IEnumerable<DiskPoolSession> GetSessions(Guid diskId);

        [AllowedRole(Permission.Read)]
        bool GetSessionsDiskState(Guid sessionGuid, out DiskState state);

        [AllowedRole(Permission.Read)]
        bool IsSessionOnline(Guid sessionID);
    }
}
