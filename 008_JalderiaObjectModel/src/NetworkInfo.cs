/*
 * A sealed serializable record of an IP address, a MAC address string, a name and a speed, whose
 * values only code in this assembly can set.
 */
using System;
using System.Net;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public sealed class NetworkInfo
    {
        public IPAddress Ip { get; internal set; }
        public String MACAddress { get; internal set; }
        public String Name { get; internal set; }
        public UInt64 Speed { get; internal set; }
    }
}
