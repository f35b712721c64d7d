/*
 * Collects the text form of every IPv4 unicast address on every network interface of the machine
 * into one array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace VALSAFEN.Client.Core.Web
{
    public static class IPAddressHelper
    {
        public static string[] GetPrivateIP()
        {
            List<string> list = new List<string>();

            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties ipProperties = netInterface.GetIPProperties();

                foreach (UnicastIPAddressInformation addrInfo in ipProperties.UnicastAddresses)
                {
                    // Only IPv4 is kept. Interface state and address range are not checked, and an
                    // empty array results when no IPv4 address exists.
                    if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                        list.Add(addrInfo.Address.ToString());
                }
            }
            return list.ToArray();
        }
    }

}
