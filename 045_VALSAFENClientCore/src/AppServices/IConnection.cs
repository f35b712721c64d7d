/*
 * Contract to test whether a connection exists and to establish it, honoring cancellation.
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
