/*
 * Minimal connection contract: test whether it is established, or establish it with cancellation.
 */
using System.Threading;

namespace VALSAFEN.Client.Core.AppServices
{
    public interface IConnection
    {
        bool IsEstablished();

        void Establish(CancellationToken cancellation);
    }
}
