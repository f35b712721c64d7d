using System;
using System.Threading;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Cancels the upload of a snapshot once work may no longer go on.
    /// </summary>
    public sealed class MigrationGiveWay : IDisposable
    {
        /// <summary>
        /// The mayKeepWorking check is polled once a second, so cancelling can lag by up to that
        /// long.
        /// </summary>
        private static readonly TimeSpan HowOftenToAsk = TimeSpan.FromSeconds(1);

        private readonly CancellationTokenSource _source;
        private readonly Timer _timer;

        private MigrationGiveWay(Func<bool> mayKeepWorking)
        {
            _source = new CancellationTokenSource();

            if (mayKeepWorking == null)
            {
                // Nothing to ask, so the upload is never cancelled.
                return;
            }

            if (!mayKeepWorking())
            {
                // Already standing aside, so nothing is uploaded at all.
                _source.Cancel();
                return;
            }

            // The timer starts only when work may go on at the start; the other two cases need no
            // polling.
            _timer = new Timer(_ => Ask(mayKeepWorking), null, HowOftenToAsk, HowOftenToAsk);
        }

        public CancellationToken Token => _source.Token;

        public bool AlreadyOwed => _source.IsCancellationRequested;

        public static MigrationGiveWay Watch(Func<bool> mayKeepWorking)
        {
            return new MigrationGiveWay(mayKeepWorking);
        }

        /// <summary>
        /// Runs the upload unless work may no longer go on, and gives way when it is cancelled.
        /// </summary>
        public static MigrationSendResult Offer(Func<bool> mayKeepWorking, Func<CancellationToken, MigrationSendResult> offer)
        {
            Guard.AgainstNull(offer, nameof(offer));

            // Disposing stops the timer before the token source goes away once the upload ends.
            using (var giveWay = Watch(mayKeepWorking))
            {
                if (giveWay.AlreadyOwed)
                {
                    return MigrationSendResult.GaveWay();
                }

                try
                {
                    return offer(giveWay.Token);
                }
                catch (OperationCanceledException)
                {
                    return MigrationSendResult.GaveWay();
                }
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
            _source.Dispose();
        }

        private void Ask(Func<bool> mayKeepWorking)
        {
            try
            {
                if (!mayKeepWorking() && !_source.IsCancellationRequested)
                {
                    _source.Cancel();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
