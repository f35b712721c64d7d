/*
 * Wraps a client id and its symmetric algorithm. It also keeps a last-used UTC time and a public
 * reference count, and builds fixed log strings. Every accessor calls CheckDisposed first, so
 * after Dispose any use throws ObjectDisposedException. Dispose clears and disposes the provider
 * it was given, so the token owns that provider from construction on.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;

namespace Jalderia.Common.Security
{
    public class EncriptionToken : IDisposable
    {
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly Guid clientId;

        private readonly SymmetricAlgorithm provider;

        /// <summary>
        /// Stored in UTC. It is set at construction and refreshed only by UpdateLastUsed.
        /// </summary>
        private DateTime lastUsed;

        /// <summary> Left as int because of interlocked </summary>
        public int ReferenceCounter;

        /// <summary>
        /// volatile so that a Dispose on one thread is seen by CheckDisposed on other threads.
        /// </summary>
        private volatile bool disposed;
        private readonly string shortIdString;
        private readonly string extendedIdString;

        public EncriptionToken(Guid clientId, SymmetricAlgorithm provider, string logInfo = null)
        {
            this.clientId = clientId;
            this.provider = provider;
            lastUsed = DateTime.UtcNow;
            
            shortIdString = logInfo ?? string.Empty;
            // With no logInfo the id is "ID[<guid>]"; with logInfo "x" it is "ID[<guid>|x]".
            extendedIdString = string.IsNullOrEmpty(logInfo) ? string.Format("ID[{0}]",clientId) : string.Format("ID[{0}|{1}]",clientId, logInfo);
        }

        public Guid ClientId
        {
            get
            {
                CheckDisposed();
                return clientId;
            }
        }

        public SymmetricAlgorithm Provider
        {
            get
            {
                CheckDisposed();
                return provider;
            }
        }

        public DateTime LastUsed
        {
            get
            {
                CheckDisposed();
                return lastUsed;
            }
        }

        /// <summary>
        /// The time is printed in invariant culture with milliseconds, for example 2001-02-03
        /// 04:05:06.789. ReferenceCounter is read without Interlocked, so the printed count is only
        /// a snapshot.
        /// </summary>
        public string GetLogId()
        {
            CheckDisposed();
            return string.Format("{0} Ref[{1}] LastUsed[{2}]", extendedIdString, ReferenceCounter, lastUsed.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
        }

        public string GetShortLogId()
        {
            CheckDisposed();
            return shortIdString;
        }
        
        public override string ToString()
        {
            return GetLogId();
        }

        
        public void UpdateLastUsed()
        {
            CheckDisposed();
            lastUsed = DateTime.UtcNow;
        }

        #region IDisposable implementation
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clear wipes the algorithm's key material before it is disposed. disposed is set in
        /// finally, so even if Clear or Dispose throws, the token counts as disposed and later
        /// calls skip this block.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (provider != null)
                    {
                        provider.Clear();
                        provider.Dispose();
                    }
                    if (disposing)
                    {
                        GC.SuppressFinalize(this);
                    }
                }
                finally
                {
                    disposed = true;
                }
            }
        }
        #endregion

        private void CheckDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("EncriptionToken");
            }
        }


        /// <summary>
        /// Only decrements the count atomically. Reaching zero does not dispose the token here.
        /// </summary>
        public void Release()
        {
            Interlocked.Decrement(ref ReferenceCounter);
        }
    }
}
