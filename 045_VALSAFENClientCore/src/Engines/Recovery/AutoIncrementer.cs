/*
 * Hands out increasing long values atomically; the first GetNext returns start plus one, e.g. 11
 * for start 10.
 */
using System.Threading;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class AutoIncrementer
    {
        private long _current;

        public AutoIncrementer(long start)
        {
            _current = start;
        }

        public long GetNext()
        {
            return Interlocked.Increment(ref _current);
        }
    }
}
