/*
 * Keeps the in-memory list of Session objects for one catalog in step with what the catalog's
 * storage reports. Refresh pulls session records from storage and updates, adds or drops local
 * Session objects by id. Remove and Clear delete sessions from storage first and only then from
 * the list. Add always throws, so sessions cannot be added directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Jalderia.Base.Tracing;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    public sealed class SessionCollection : InfrastructureCollection<Session>
    {
        private readonly Catalog _catalog;

        #region Constructors

        internal SessionCollection(Catalog catalog) : base(catalog.Infrastructure)
        {
            _catalog = catalog;
        }

        #endregion

        #region Properties

        public Catalog Catalog
        {
            get
            {
                lock (Latch)
                {
                    return _catalog;
                }
            }
        }

        #endregion

        #region Delegates

        private delegate IEnumerable<JalderiaDataSessionInfo> AsyncEnumerateSessions(Guid catalogId);

        #endregion
        
        #region Methods

        /// <summary>
        /// Always throws, so sessions enter the list only through Refresh, which builds them from
        /// storage records.
        /// </summary>
        public override void Add(Session session)
        {
            throw new NotSupportedException("Method is not supported. Use the appropriate policy instead.");
        }

        public override void Clear()
        {
            // Iterates over a copy because Remove changes List. A failure on one session is
            // swallowed so the rest are still tried, and the final List.Clear drops even sessions
            // whose storage delete failed.
            foreach (var session in List.ToList())
            {
                try
                {
                    lock (Latch)
                    {
                        Remove(session);
                    }
                }
                catch
                {
                }
            }

            List.Clear();
        }
        
        /// <summary>
        /// Reloads the sessions of the catalog. Existing Session objects are updated in place;
        /// sessions gone from storage are dropped.
        /// </summary>
        public override void Refresh()
        {
            lock (Latch)
            {
                var sessionInfos = ((IJalderiaDataSessionManager)Catalog.Storage.JalderiaStorage).EnumSessions(_catalog.Id);
                foreach (var sessionInfo in sessionInfos)
                {
                    // Matching by id keeps existing Session objects, so callers holding them see
                    // the new data. Assigning SessionInfo also resets their cached items,
                    // integrity check and master. Example: stored ids {A,B} and list {B,C} give B
                    // updated, A added and C dropped.
                    var session = List.FirstOrDefault(s => s.Id == sessionInfo.id);
                    if (session != null)
                    {
                        session.SessionInfo = sessionInfo;
                    }
                    else
                    {
                        List.Add(new Session(_catalog) { SessionInfo = sessionInfo });
                    }
                }
                // ToList snapshots the stale sessions so List can be changed inside the loop.
                foreach (var session in List.Where(s => sessionInfos.All(i => i.id != s.Id)).ToList())
                {
                    List.Remove(session);
                }
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "session collection has been initialized, sessions count:{0}", List.Count);
            }
        }

        public override Boolean Remove(Session session)
        {
            try
            {
                // A null session throws inside the try, but the catch traces only non-null
                // sessions, so it is rethrown untraced.
                if (session == null)
                {
                    throw new ArgumentNullException("session");
                }

                // Deletes session from storage
                Catalog.Storage.JalderiaStorage.DeleteSession(_catalog.Id, session.Id);
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "session has been removed from catalog {0}, session id:{1}", new object[] { Catalog.Name, session.Id });

                // Removes session from collection
                lock (Latch)
                {
                    // Runs only after the storage delete succeeded. If DeleteSession throws, the
                    // list is unchanged and the error is traced and rethrown. Returns false if the
                    // session was not in the list.
                    return List.Remove(session);
                }
            }
            catch (Exception ex)
            {
                if (session != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot remove the session from infrastructure, catalog name:{0}, session id:{1}", new object[] { Catalog.Name, session.Id });
                }
                throw;
            }
        }
        #endregion
    }
}
