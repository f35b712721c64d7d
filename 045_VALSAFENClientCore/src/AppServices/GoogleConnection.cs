/*
 * Treats the network as available when opening an HTTP read of the Google home page succeeds; any
 * exception counts as no connection, and Establish does nothing.
 */
using System.Net;
using System.Threading;

namespace VALSAFEN.Client.Core.AppServices
{
    public sealed class GoogleConnection : IConnection
    {
        public bool IsEstablished()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://www.google.com"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public void Establish(CancellationToken cancellation)
        {
            //nothing
        }
    }
}
