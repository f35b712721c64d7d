using System;
using System.Threading;

namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>
    /// Pauses between retries: the first pause lasts firstDelayMs, each next one is the last one
    /// times multiplier. A set cancellation ends the pause with its exception.
    /// </summary>
    public class MultipliedPause : IMultipliedPause
    {
        private const int CancellationCheckMs = 100;

        private readonly double _multiplier;
        private readonly ICancellation _cancellation;
        private TimeSpan _next;

        public MultipliedPause(int firstDelayMs, double multiplier, ICancellation cancellation)
        {
            _next = TimeSpan.FromMilliseconds(firstDelayMs);
            _multiplier = multiplier;
            _cancellation = cancellation;
        }

        public TimeSpan NextRetryTimeout { get; private set; }

        public void WaitNextPeriod()
        {
            NextRetryTimeout = _next;
            _next = TimeSpan.FromMilliseconds(_next.TotalMilliseconds * _multiplier);

            var end = DateTime.UtcNow + NextRetryTimeout;
            for (var left = NextRetryTimeout; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
            {
                _cancellation?.ThrowIfCancellationRequested();
                Thread.Sleep(TimeSpan.FromMilliseconds(Math.Min(CancellationCheckMs, left.TotalMilliseconds)));
            }

            _cancellation?.ThrowIfCancellationRequested();
        }
    }
}
