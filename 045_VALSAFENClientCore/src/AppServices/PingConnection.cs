using System;
using System.Net;
using System.Threading;
using VALSAFEN.Client.Core.AppServices;

namespace VALSAFEN.Client.Core.Internet
{
    /// <summary>
    /// Raised before each attempt; a handler may set NewUri to the address to try instead.
    /// </summary>
    public class ConnectingArgs : EventArgs
    {
        public ConnectingArgs(string uri)
        {
            NewUri = uri;
        }

        public string NewUri { get; set; }
    }

    /// <summary>
    /// Raised after an attempt failed; a handler may set NewUri to the address to try next.
    /// </summary>
    public class ConnectionIsNotEstablishedArgs : EventArgs
    {
        public ConnectionIsNotEstablishedArgs(string uri)
        {
            NewUri = uri;
        }

        public string NewUri { get; set; }
    }

    /// <summary>
    /// A connection to one web address: established when the server there gives any HTTP answer.
    /// Establish waits, trying again every few seconds, until it answers or the wait is cancelled.
    /// </summary>
    public sealed class PingConnection : IPingConnection
    {
        private const int RetryIntervalMs = 5000;
        private const int RequestTimeoutMs = 15000;

        private string _uri;

        public PingConnection(string uri)
        {
            _uri = uri;
        }

        public event EventHandler<ConnectionIsNotEstablishedArgs> IsNotEstablished;

        public event EventHandler<ConnectingArgs> Connecting;

        public bool IsEstablished()
        {
            try
            {
                var request = WebRequest.Create(_uri);
                request.Method = "HEAD";
                request.Timeout = RequestTimeoutMs;
                using (request.GetResponse())
                    return true;
            }
            catch (WebException e) when (e.Response != null)
            {
                // An error status still means the server answered.
                e.Response.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Establish(CancellationToken cancellation)
        {
            while (true)
            {
                cancellation.ThrowIfCancellationRequested();

                var connecting = new ConnectingArgs(_uri);
                Connecting?.Invoke(this, connecting);
                _uri = connecting.NewUri ?? _uri;

                if (IsEstablished())
                    return;

                var failed = new ConnectionIsNotEstablishedArgs(_uri);
                IsNotEstablished?.Invoke(this, failed);
                _uri = failed.NewUri ?? _uri;

                cancellation.WaitHandle.WaitOne(RetryIntervalMs);
            }
        }

        public void Dispose()
        {
            IsNotEstablished = null;
            Connecting = null;
        }
    }
}
