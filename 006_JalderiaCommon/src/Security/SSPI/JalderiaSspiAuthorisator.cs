/*
 * Runs the server side of SSPI authentication for each client session. Each session Id maps to its
 * own JalderiaSspiServer, created through a shared JalderiaSspiServerManager on the first
 * Authorize call and reused for later handshake rounds. Impersonate then acts through the server
 * that the session built, and Release ends the session by removing and disposing that server.
 */
using System;
using System.Collections.Concurrent;

namespace Jalderia.Common.Security.SSPI
{
    public class JalderiaSspiAuthorisator : IDisposable
    {
        private readonly JalderiaSspiServerManager manager;
        private bool disposed;
        /// <summary>
        /// Keyed by JalderiaSspiSessionInfo.Id. An entry lives from the first Authorize call until
        /// Release or a failing status.
        /// </summary>
        private readonly ConcurrentDictionary<Guid,JalderiaSspiServer> sspiCache = new ConcurrentDictionary<Guid, JalderiaSspiServer>();
	
        public JalderiaSspiAuthorisator()
        {
            manager = new JalderiaSspiServerManager();
        }

        public SecurityStatus Authorize(JalderiaSspiSessionInfo session, byte[] clientToken, out byte[] resultToken)
        {
            var server = sspiCache.GetOrAdd(session.Id, s => manager.GetOrCreate(session.PackageName, session.PrincipalName));
            var result = server.GenerateToken(clientToken, out resultToken);
            switch (result)
            {
                case SecurityStatus.OK:
                case SecurityStatus.ContinueNeeded:
                break;
                // Any status other than OK or ContinueNeeded ends the handshake. Dropping the
                // server means the next Authorize call for this Id starts a new handshake.
                default:
                    if (sspiCache.TryRemove(session.Id, out server))
                        server.Dispose();
                    break;
            }
            return result;
        }

        public SecurityStatus Impersonate(JalderiaSspiSessionInfo session)
        {
            JalderiaSspiServer server;
            if (!sspiCache.TryGetValue(session.Id, out server))
            {
                // Without a prior Authorize call for this Id there is no server to impersonate
                // with.
                return SecurityStatus.InternalError;
            }
 
            return server.Impersonate();
        }

        public void Release(JalderiaSspiSessionInfo session)
        {
            JalderiaSspiServer server;
            if (sspiCache.TryRemove(session.Id, out server))
            {
                server.Dispose();
            }
        }

        private void Dispose(bool disposing)
        {
            // Disposes only the manager, which holds the credentials; servers still in the cache
            // are released through Release.
            if (!disposed)
            {
                if (manager != null)
                {
                    manager.Dispose();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~JalderiaSspiAuthorisator()
        {
            try
            {
                Dispose(false);
            }
            catch { }
        }
    }
}
