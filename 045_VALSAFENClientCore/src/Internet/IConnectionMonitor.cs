using System;
using System.Net;
using System.Threading;

namespace VALSAFEN.Client.Core.Internet
{
    public interface IConnectionMonitor
    {
        /// <summary>
        /// only cancellation and exception can break this call
        /// </summary>
        ConnectionStates WaitForConnection (string serverAddress, IWebProxy proxy, TimeSpan timeout, CancellationToken cancel);
    }
}
