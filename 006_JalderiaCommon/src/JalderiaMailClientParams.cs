/*
 * SMTP client settings that are compared by value.
 */
using System;
using System.Linq;
using System.Net.Mail;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaMailClientParams
    {
        public string host;
        public int port;
        public string from;
        public Boolean authenticationRequired;
        public Boolean enableSsl;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            
            // An object of any other type, including another boxed struct, is unequal.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            var p = (JalderiaMailClientParams)obj;
            // All five fields must match. host and from are compared as ordinal strings.
            return authenticationRequired == p.authenticationRequired &&
                   from == p.from &&
                   host == p.host &&
                   port == p.port &&
                   enableSsl == p.enableSsl;
        }

        public override int GetHashCode()
        {
            // XOR of the five members' hashes, with null strings counting as 0, so values that are
            // equal under Equals always hash alike.
            return (host != null ? host.GetHashCode() : 0) ^ port.GetHashCode() ^ (from != null ? from.GetHashCode() : 0) ^
                authenticationRequired.GetHashCode() ^ enableSsl.GetHashCode();
        }
    }
}
