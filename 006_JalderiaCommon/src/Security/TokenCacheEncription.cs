/*
 * Caches EncriptionToken objects by their ClientId and retires them in two steps, driven by a
 * timer started in the constructor. Each sweep first disposes tokens already parked in a dispose
 * queue whose ReferenceCounter is zero or below. It then moves every live token whose LastUsed is
 * older than the age limit into that queue. An evicted token therefore lasts at least one more
 * sweep interval, so holders that got it through TryGetToken, which raises the counter, can finish
 * with it before Dispose. Callers and the timer thread share both dictionaries.
 */
namespace Jalderia.Common.Security
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using Jalderia.Base.Tracing;
    using Timer = System.Timers.Timer;

    public class TokenCacheEncription
    {
        /// <summary>
        /// Milliseconds: 21600000 is 6 hours of inactivity before a token leaves the live set.
        /// </summary>
        private const int DefaultConnectionAgeLimit = 21600000;
        /// <summary>
        /// Milliseconds: 10800000 is 3 hours between sweeps; with both defaults, a token last used
        /// at 00:00 is stale after 06:00, is moved at the first sweep past that, and is disposed no
        /// sooner than the next sweep.
        /// </summary>
        private const int DefaultSweepFrequency = 10800000;
        private readonly int connectionAgeLimit;
        private readonly int sweepFrequency;
        private Timer sweepTimer;
        public TraceSource traceSource = null;
        private readonly ConcurrentDictionary<Guid, EncriptionToken> connectionsAlive = new ConcurrentDictionary<Guid, EncriptionToken>();
        /// <summary>
        /// Keyed by fresh Guids rather than ClientId, so a client evicted, re-added and evicted
        /// again can have several tokens waiting here without collision.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, EncriptionToken> connectionToDispose = new ConcurrentDictionary<Guid, EncriptionToken>();
        private readonly object sweepLatch = new object();

        public TokenCacheEncription(TraceSource traceSource) : this(traceSource, DefaultConnectionAgeLimit, DefaultSweepFrequency)
        {
        }

        public TokenCacheEncription(TraceSource traceSource, int connectionAgeLimit, int sweepFrequency)
        {
            this.traceSource = traceSource ?? new TraceSource("TokenCacheEncription");

            this.connectionAgeLimit = connectionAgeLimit;
            this.sweepFrequency = sweepFrequency;

            // Sweeping starts at construction; System.Timers.Timer rejects an interval of zero or
            // less, so sweepFrequency must be positive.
            this.StartConnectionSweeper();

            this.traceSource.TraceMessage(TraceEventType.Information, "[CACHE_E] Initialize encription tokens cache with cleanup parameters Age: {0} Frequency: {1}.", connectionAgeLimit, sweepFrequency);
        }

        public bool TryGetToken(Guid tokenId, out EncriptionToken result)
        {
            if (connectionsAlive.TryGetValue(tokenId, out result))
            {
                // Interlocked keeps concurrent lookups from losing increments; while the counter
                // stays above zero the sweep will not dispose the token. A lookup does not refresh
                // LastUsed.
                Interlocked.Increment(ref result.ReferenceCounter);
                return true;
            }

            return false;
        }

        public bool TryAddToken(EncriptionToken token)
        {
            if (connectionsAlive.TryAdd(token.ClientId, token))
            {
                this.traceSource.TraceMessage(TraceEventType.Information, "[CACHE_E] Add new encription token: {0}", token.GetLogId());

                return true;
            }

            // The existing entry is kept and the passed token is not stored; only the existing
            // token's LastUsed is refreshed. If a sweep removed the entry between the two calls,
            // nothing is updated.
            EncriptionToken existedToken;
            if (connectionsAlive.TryGetValue(token.ClientId, out existedToken))
            {
                this.traceSource.TraceMessage(TraceEventType.Information, "[CACHE_E] Update last time beacouse token '{0}' already exist", token.GetLogId());

                existedToken.UpdateLastUsed();
            }

            return false;
        }

        private void StartConnectionSweeper()
        {
            if (this.sweepTimer == null)
            {
                this.sweepTimer = new Timer(this.sweepFrequency);
                this.sweepTimer.Elapsed += this.SweepConnections;
                this.sweepTimer.Start();
            }
        }

        private void SweepConnections(object sender, ElapsedEventArgs e)
        {
            this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Start cleanup cycle. Processing disposed queue of '{0}' connections", this.connectionToDispose.Count);

            // System.Timers.Timer can raise Elapsed on another thread before the previous handler
            // returns, so this lock keeps two sweeps from working on the queues at once.
            Monitor.Enter(this.sweepLatch);

            try
            {
                this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Processing '{0}' connections in disposed queue", this.connectionToDispose.Count);
                // Keys are copied first so entries can be removed while iterating; a token still
                // referenced stays queued and is checked again next cycle.
                var disposedKeys = this.connectionToDispose.Select(c => c.Key).ToArray();
                int deletedDisposedConnection = 0;
                int movedConnetion = 0;

                foreach (var key in disposedKeys)
                {
                    EncriptionToken disposedToken;
                    if (this.connectionToDispose[key].ReferenceCounter <= 0 && this.connectionToDispose.TryRemove(key, out disposedToken))
                    {
                        this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Dispose old connection '{0}'", disposedToken.GetLogId());
                        disposedToken.Dispose();
                        deletedDisposedConnection++;
                    }
                    else
                    {
                        this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Don't dispose connection because it's still in use'{0}'", this.connectionToDispose[key].GetLogId());
                    }
                }

                var connectionToRemove = this.connectionsAlive.ToArray();

                this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Processing '{0}' alive connections", connectionToRemove.Length);
                foreach (var item in connectionToRemove)
                {
                    var lastActivity = item.Value.LastUsed;
                    var lastActivityPlusRange = lastActivity.AddMilliseconds(this.connectionAgeLimit);

                    // Stale when LastUsed plus the age limit is strictly before UtcNow, which
                    // assumes LastUsed is kept in UTC.
                    if (lastActivityPlusRange.CompareTo(DateTime.UtcNow) < 0)
                    {
                        EncriptionToken oldToken;
                        this.connectionsAlive.TryRemove(item.Key, out oldToken);
                        this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Transfer connection token '{0}' to dispose queue because to old ({1})", oldToken.GetLogId(), oldToken.LastUsed);
                        this.connectionToDispose.TryAdd(Guid.NewGuid(), oldToken);
                        movedConnetion++;
                    }
                }

                this.traceSource.TraceMessage(TraceEventType.Information, "[CONNECTIONS CLEANUP] Cyclie finished, Deleted: '{0}', Transfered to disposed queue: '{1}'", deletedDisposedConnection, movedConnetion);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceException(TraceEventType.Warning, ex, "[CONNECTIONS CLEANUP] Error occured on cleanup cycle");
            }
            finally
            {
                Monitor.Exit(this.sweepLatch);
            }
        }
    }
}
