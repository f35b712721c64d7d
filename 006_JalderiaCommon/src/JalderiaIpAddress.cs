using System;
using System.Net;
using System.Xml.Serialization;

namespace Jalderia.Common
{
    /// <summary>
    /// Implements helper methods for comparing and converting IP's
    /// </summary>
    [Serializable]
    public struct JalderiaIpAddress : IComparable, IComparable<string>, IEquatable<string>, IComparable<JalderiaIpAddress>, IEquatable<JalderiaIpAddress>
    {
        /// <summary>
        /// Can be null for a default value, or after XML deserialization, which sets only the
        /// public Address; getAddressBytes then rebuilds it from Address.
        /// </summary>
        byte[] addressBytes;

        /// <summary>
        /// Use that implicitly for GridViev columns
        /// </summary>
        [XmlAttribute]
        public string Address;

        /// <summary>
        /// Implements constructor
        /// </summary>
        /// <param name="addressBytes">IP address bytes</param>
        public JalderiaIpAddress(byte[] addressBytes)
        {
            this.addressBytes = addressBytes;
            // Address must be assigned before ToString is called, because a struct constructor may
            // not use this until every field is set.
            Address = String.Empty;
            Address = ToString();
        }

        /// <summary>
        /// Implements constructor
        /// </summary>
        /// <param name="ipString">IP string</param>
        public JalderiaIpAddress(String ipString)
        {
            IPAddress ip;
            // Null or unparsable text throws ArgumentException instead of producing a default
            // value.
            if(ipString != null &&
                IPAddress.TryParse(ipString, out ip))
            {
                this.addressBytes = ip.GetAddressBytes();
                Address = String.Empty;
                Address = ToString();
                return;
            }
            throw new ArgumentException("IpString not valid");
        }

        /// <summary>
        /// Convert string to Jalderia IP class
        /// </summary>
        /// <param name="s">String containing the IP adress</param>
        /// <returns><see cref="JalderiaIpAddress"/></returns>
        /// <exception cref="ArgumentException">String not valid IP</exception>
        public static JalderiaIpAddress Parse(String s)
        {
            return new JalderiaIpAddress(s);
        }

        /// <summary>
        /// Try convert string to Jalderia IP class
        /// </summary>
        /// <param name="s">String containing the IP adress</param>
        /// <param name="result">Converted object</param>
        /// <returns>True is parsed successfully </returns>
        public static bool TryParse(String s, out JalderiaIpAddress result)
        {
            IPAddress ip;
            if (s != null && IPAddress.TryParse(s, out ip))
            {
                result = new JalderiaIpAddress(ip.GetAddressBytes());
                return true;
            }
            result = default(JalderiaIpAddress);
            return false;
        }

        /// <summary>
        /// Get System.Net.IPAddress object for this IP
        /// </summary>
        /// <returns>System.Net.IPAddress</returns>
        public IPAddress GetIpAddress()
        {
            return new IPAddress(getAddressBytes());
        }

        /// <summary>
        /// Rebuilds the bytes from Address on first use and caches them in whichever copy of the
        /// struct the call was made on.
        /// </summary>
        private byte[] getAddressBytes()
        {
            if (addressBytes == null && Address != null)
                addressBytes = IPAddress.Parse(Address).GetAddressBytes();
            return addressBytes;
        }

        /// <summary>
        /// String representation of IP address
        /// </summary>
        /// <returns>IP string</returns>
        public override string ToString()
        {
            return GetIpAddress().ToString();
        }

        /// <summary>
        /// Override comparison operator for comparing to string or JalderiaIpAddress
        /// </summary>
        /// <param name="leftVal">leftVal</param>
        /// <param name="rightVal">rightVal</param>
        /// <returns>Return true if first IP greater or equal to second one</returns>
        public static bool operator >= (JalderiaIpAddress leftVal, JalderiaIpAddress rightVal)
        {
            return leftVal.CompareTo(rightVal) >= 0 ;
        }
        /// <summary>
        /// Override comparison operator for comparing to string or JalderiaIpAddress
        /// </summary>
        /// <param name="leftVal">leftVal</param>
        /// <param name="rightVal">rightVal</param>
        /// <returns>Return true if first IP less or equal to second one</returns>
        public static bool operator <= (JalderiaIpAddress leftVal, JalderiaIpAddress rightVal)
        {
            return leftVal.CompareTo(rightVal) <= 0 ;
        }

        /// <summary>
        /// Implements the explicit type declaration
        /// </summary>
        /// <param name="val"><see cref="JalderiaIpAddress"/></param>
        /// <returns>String representation</returns>
        public static explicit operator JalderiaIpAddress(String val)
        {
            return new JalderiaIpAddress(val);
        }

        /// <summary>
        /// Convert IpAddress to JalderiaIpAddress
        /// </summary>
        /// <param name="ip">IPAddress</param>
        /// <returns>JalderiaIpAddress</returns>
        public static JalderiaIpAddress IpAddressToJalderiaIp(IPAddress ip)
        {
            return new JalderiaIpAddress(ip.GetAddressBytes());
        }

        /// <summary>
        /// Null and unsupported types return -1. Strings are parsed, so an invalid string throws
        /// rather than comparing unequal.
        /// </summary>
        private int compareToObject(object obj)
        {
            if (obj == null)
                return -1;

            JalderiaIpAddress other;
            // Types must match exactly, so an IPAddress subclass falls through to the unsupported
            // branch.
            if(obj.GetType() == typeof(JalderiaIpAddress))
            {
                other = (JalderiaIpAddress)obj;
            }
            else if(obj.GetType() == typeof(IPAddress))
            {
                other = new JalderiaIpAddress(((IPAddress)obj).GetAddressBytes());
            }
            else if(obj.GetType() == typeof(String))
            {
                other = new JalderiaIpAddress((String)obj);
            }
            else
            {
                return -1;
            }

            byte[] bytes = getAddressBytes();
            byte[] otherBytes = other.getAddressBytes();

            if (bytes.Length != otherBytes.Length)
                return bytes.Length - otherBytes.Length;

            for(int i = 0; i < bytes.Length; i++)
            {
                if(bytes[i] != otherBytes[i])
                    return bytes[i] - otherBytes[i];
            }
            return 0;
        }

        int IComparable.CompareTo(Object obj)
        {
            return compareToObject(obj);
        }

        #region Comparison with string

        public int CompareTo(String other)
        {
            return compareToObject(other);
        }

        /// <summary>
        /// The string is parsed, so invalid text throws instead of returning false.
        /// </summary>
        public bool Equals(String other)
        {
            return compareToObject(other) == 0;
        }
        #endregion

        #region Comparison with JalderiaIpAddress

        public int CompareTo(JalderiaIpAddress other)
        {
            return compareToObject(other);
        }

        public bool Equals(JalderiaIpAddress other)
        {
            return compareToObject(other) == 0;
        }

        #endregion

    }
}
