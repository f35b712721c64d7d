/*
 * An ICancellation that never reports cancellation and never throws, for use where one is required
 * but nothing can be cancelled.
 */
using VALSAFEN.Client.Core.Engines;

namespace VALSAFEN.Client.Core
{
    public class EmptyCancellation : ICancellation
    {
        public bool IsCanceled()
        {
            return false;
        }

        public void ThrowIfCancellationRequested()
        {
        }
    }
}
