/*
 * Represents one virtualized session reported by a virtualization component, built around a
 * VirtualizationInfo record. Storage, Catalog and Session are resolved lazily in a chain, and each
 * result is cached. Session searches the catalog's sessions, Catalog searches the storage's
 * catalogs, and Storage searches the infrastructure's storages, each by an id taken from the
 * record's NFS session info. Every member locks SyncRoot; this works with the nested getter calls
 * because Monitor locks are reentrant. Refresh re-reads the record from the infrastructure's
 * virtualization component and either updates it or, if the session is gone, refreshes the whole
 * collection.
 */
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.ObjectModel.Esx.Agent;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Security;
using Jalderia.Sdk.Storages;
using Jalderia.Sdk.Tasks;
using System;
using System.Linq;
using Task = Jalderia.Sdk.Tasks.Task;

namespace Jalderia.Sdk.VirtualizedSessions
{
    public sealed class VirtualizedSession : InfrastructureObject
    {
        /// <summary>
        /// Cached lookup results. A null result is not cached, so a failed lookup is repeated on
        /// the next access.
        /// </summary>
        Storage storage = null;
        Catalog catalog = null;
        Session session = null;
        /// <summary>
        /// Replaced as a whole by Update. The cached storage, catalog and session objects above are
        /// kept across updates.
        /// </summary>
        private VirtualizationInfo vInfo;

        internal VirtualizedSession(Infrastructure infrastructure, VirtualizationInfo vInfo)
            : base(infrastructure)
        {
            this.vInfo = vInfo;
        }

        public Guid Id
        {
            get
            {
                lock (SyncRoot)
                {
                    return vInfo.sessionId;
                }
            }
        }

        /// <summary>
        /// Resolving Session first resolves Catalog, which first resolves Storage, so the first
        /// read may perform all three lookups.
        /// </summary>
        public Session Session
        {
            get
            {
                lock (SyncRoot)
                {
                    if (session == null)
                    {
                        session = Catalog.Sessions.FirstOrDefault(x => x.Id == vInfo.NfsSessionInfo.SessionId);
                    }
                    return session;
                }
            }
        }

        public Catalog Catalog
        {
            get
            {
                lock (SyncRoot)
                {
                    if (catalog == null)
                    {
                        catalog = Storage.Catalogs.FirstOrDefault(x => x.Id == vInfo.NfsSessionInfo.CatalogId);
                    }
                    return catalog;
                }
            }
        }

        public Storage Storage
        {
            get
            {
                lock (SyncRoot)
                {
                    if (storage == null)
                    {
                        storage = Infrastructure.Storages.FirstOrDefault(x => x.Id == vInfo.NfsSessionInfo.StorageId);
                    }
                    return storage;
                }
            }
        }

        /// <summary>
        /// Reads the virtualization data from the resolved session's info on every call.
        /// </summary>
        public SessionVirtualization Virtualization
        {
            get
            {
                lock (SyncRoot)
                {
                    return Session.SessionInfo.virtualization;
                }
            }
        }

        public Guid StorageId
        {
            get
            {
                lock (SyncRoot)
                {
                    return vInfo.NfsSessionInfo.StorageId;
                }
            }
        }

        public Guid CatalogId
        {
            get
            {
                lock (SyncRoot)
                {
                    return vInfo.NfsSessionInfo.CatalogId;
                }
            }
        }

        /// <summary>
        /// Comes from masterSessionId, which is distinct from Id; Id returns sessionId.
        /// </summary>
        public Guid StorageSessionId
        {
            get
            {
                lock (SyncRoot)
                {
                    return vInfo.masterSessionId;
                }
            }
        }

        /// <summary>
        /// Delegates to the resolved session. No lock is taken here, because the Session getter
        /// takes SyncRoot itself.
        /// </summary>
        public Task Stop()
        {
            return Session.StopMachine();
        }

        /// <summary>
        /// Looks this session up by sessionId among the sessions that the virtualization component
        /// currently enumerates.
        /// </summary>
        public override void Refresh()
        {
            lock (SyncRoot)
            {
                var mgr = (INfsVirtualizer)Infrastructure.ComponentManager.GetComponent(JalderiaComponentFlag.Virtualization);
                var vInfos = mgr.EnumerateSessions();

                VirtualizationInfo info = vInfos.FirstOrDefault(x => x.sessionId == vInfo.sessionId);
                // If the session is not found, the whole collection is refreshed instead, and this
                // object's record is left unchanged.
                if (info == null)
                {
                    Infrastructure.VirtualizedSessions.Refresh();
                    return;
                }

                Update(info);
            }
        }

        /// <summary>
        /// Swaps the record under SyncRoot, so each getter reads from either the old record or the
        /// new one.
        /// </summary>
        internal void Update(VirtualizationInfo info)
        {
            lock (SyncRoot)
            {
                this.vInfo = info;
            }
        }
    }
}
