/*
 * Mutable mail client settings: a host, a port, a From value and a flag for whether authentication
 * is required.
 */
using System.Xml.Serialization;

namespace Jalderia.Base
{
    public class MailClientParams
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string From { get; set; }

        public bool IsAuthenticationRequired { get; set; }    }
}
