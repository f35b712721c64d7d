/*
 * A cancellation check that can either be polled as a bool or made to throw.
 */
namespace VALSAFEN.Client.Core.Engines
{
    public interface ICancellation
    {
        bool IsCanceled();

        void ThrowIfCancellationRequested();
    }
}
