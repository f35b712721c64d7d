using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace VALSAFEN.Client.Core.AppServices
{
    /// <summary>
    /// Tells whether the network is up, and lets a transfer wait until it is back.
    /// </summary>
    public static class InternetService
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(1);

        private static IConnection _connection;

        /// <summary>
        /// The program's connection (ValleLin gives SystemInternetConnection); without one the
        /// network interfaces are asked.
        /// </summary>
        public static void Init(IConnection connection)
        {
            _connection = connection;
        }

        public static bool IsUp
        {
            get { return _connection != null ? _connection.IsEstablished() : NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// Returns when the network is up again; a cancel on the token ends the wait with an
        /// OperationCanceledException.
        /// </summary>
        public static void Wait(CancellationToken token)
        {
            while (!IsUp)
            {
                token.ThrowIfCancellationRequested();
                token.WaitHandle.WaitOne(CheckInterval);
            }
        }
    }
}
