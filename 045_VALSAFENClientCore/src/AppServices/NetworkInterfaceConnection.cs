/*
 * Treats any available network as an established connection. Establish polls once a second and
 * returns when a network appears or cancellation is requested, without throwing.
 */
using System.Net.NetworkInformation;
using System.Threading;

namespace VALSAFEN.Client.Core.AppServices
{
    public sealed class NetworkInterfaceConnection : IConnection
    {
        public bool IsEstablished()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public void Establish(CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested && !IsEstablished())
                Thread.Sleep(1000);
        }
    }
}
