using System.Net;

namespace Jalderia.Sdk.Directory
{
    /// <summary> Represents a data of the machine network. </summary>
    public class NetworkInfo
    {
        /// <summary> Gets the IP adress. </summary>
        public IPAddress Ip { get; internal set; }

        /// <summary> Gets the Mac address. </summary>
        public string MacAddress { get; internal set; }

        /// <summary> Gets the network name. </summary>
        public string Name { get; internal set; }

        /// <summary> Gets the network speed in bites. </summary>
        public ulong Speed { get; internal set; }
    }
}
