using System;
using Jalderia.ObjectModel.NfsServer;

namespace Jalderia.ObjectModel
{
    /// <summary>
    /// A session virtualized over NFS: its id, the storage session it comes from and where that
    /// session lies (INfsVirtualizer.EnumerateSessions).
    /// </summary>
    [Serializable]
    public class VirtualizationInfo
    {
        public Guid sessionId;
        public Guid masterSessionId;
        public NfsServerSessionInfo NfsSessionInfo;
    }
}
