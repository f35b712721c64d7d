/*
 * Caches inbound SspiCredential objects per package and principal, and on each GetOrCreate call
 * builds a new JalderiaSspiServer over the cached credential. Every server built from a credential
 * shares it, and the manager owns all of them, disposing each one in Dispose.
 */
using System;
using System.Collections.Concurrent;
using Jalderia.Common.Security.SSPI.Credential;

namespace Jalderia.Common.Security.SSPI
{
    class JalderiaSspiServerManager : IDisposable
    {
        private readonly ConcurrentDictionary<string, SspiCredential> collection;
        private bool disposed;

        internal JalderiaSspiServerManager()
        {
            collection = new ConcurrentDictionary<string, SspiCredential>();
        }

        public JalderiaSspiServer GetOrCreate(string packageName, string principalName)
        {
            // The key is the two strings joined with no separator: "Negotiate" and "svc" give
            // "Negotiatesvc".
            var key = packageName + principalName;
            var credential = collection.GetOrAdd(key, s =>
            {
                return new SspiCredential(packageName, CredentialUsage.Inbound, principalName);
            });
            
            // A cached credential that is no longer valid is disposed and replaced once. If the
            // new one is also invalid, the call throws instead of handing out a server.
            if (!credential.IsValid)
            {
                credential.Dispose();
                credential = new SspiCredential(packageName, CredentialUsage.Inbound, principalName);
                if (!credential.IsValid)
                {
                    credential.Dispose();
                    throw new ApplicationException(string.Format("Cannot create valid SspiCredential for principalName:{0} package:{1}", principalName, packageName));
                }

                // Overwrites whatever entry is under the key with the fresh credential.
                collection.AddOrUpdate(key, credential, (s, sspiCredential) => credential);
            }

            // The server is new on every call, so the caller owns and disposes it, while the
            // credential stays in the cache.
            var server = new JalderiaSspiServer(credential);
            if (!server.IsValid)
            {
                server.Dispose();
                throw new ApplicationException(string.Format("Cannot create valid JalderiaSspiServer for principalName:{0} package:{1}", principalName, packageName));
            }

            return server;
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (collection != null)
                {
                    foreach (var kvp in collection)
                    {
                        kvp.Value.Dispose();
                    }
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~JalderiaSspiServerManager()
        {
            try
            {
                Dispose(false);
            }
            catch { }
        }
    }
}
