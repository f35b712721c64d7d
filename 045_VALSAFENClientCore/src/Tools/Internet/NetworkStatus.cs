using System;
using System.Net.NetworkInformation;

namespace VALSAFEN.Client.Core.Tools.Internet
{
    /// <summary>
    /// The system's network status: whether a network connection is available, and an event
    /// raised when that changes.
    /// </summary>
    public static class NetworkStatus
    {
        private static EventHandler<NetworkStatusChangedArgs> availabilityChanged;

        public static bool IsAvailable => NetworkInterface.GetIsNetworkAvailable();

        public static event EventHandler<NetworkStatusChangedArgs> AvailabilityChanged
        {
            add
            {
                if (availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                }

                availabilityChanged += value;
            }
            remove
            {
                availabilityChanged -= value;
                if (availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                }
            }
        }

        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            availabilityChanged?.Invoke(null, new NetworkStatusChangedArgs(e.IsAvailable));
        }
    }
}
