/*
 * Proxy configuration made of an enable flag, a host address, a port, and a user name with its
 * password.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class InternetSettingsContract
    {
        [DataMember]
        public Boolean ProxyEnable { get; set; }

        [DataMember]
        public String Address { get; set; }
        /// <summary>
        /// The UInt16 type limits the port to the range 0 to 65535.
        /// </summary>
        [DataMember]
        public UInt16 Port { get; set; }
        [DataMember]
        public String User { get; set; }
        [DataMember]
        public String Password { get; set; }
    }
}
