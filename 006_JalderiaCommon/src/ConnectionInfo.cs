using System;
using System.Net;
using Jalderia.Base;

namespace Jalderia.Common
{
    /// <summary>
    /// Holds the settings used to connect to a server. Port 0 means the port has not been set.
    /// </summary>
    public class ConnectionInfo
    {
        public static readonly string DefaultHost = "localhost";
        internal static readonly ChannelType DefaultChannelType = ChannelType.TCP;
        /// <summary>
        /// Fixed when the type is first initialised, from the value JalderiaInfrastructure holds at
        /// that time.
        /// </summary>
        public static readonly SecurityMode DefalutSecurity = JalderiaInfrastructure.RoleBasedSecurity;

        private int port;
        private ChannelType channelType;
        private SecurityMode? securityMode;
        private NetworkCredential account;
        internal bool portWasSet;

        /// <param name="host">
        ///     <para>Server address.</para>
        /// </param>
        public ConnectionInfo(string host) :
            this(host, null) { }

        private string host = DefaultHost;
        private bool validateCredentialsOnConnect = true;

        /// <param name="host">
        ///     <para>Host.</para>
        /// </param>
        /// <param name="account">
        ///     <para>Net work credential</para>
        /// </param>
        public ConnectionInfo(string host, NetworkCredential account) {
            // Null, empty or whitespace-only hosts are rejected, so Host is never blank.
            if (string.IsNullOrWhiteSpace(host)) throw new ArgumentNullException("host");
            this.host = host;
            this.account = account;
        }

        public int Port {
            get { return port; }
            // Assigning 0 clears portWasSet, so 0 works as "not set".
            set { port = value; portWasSet = value != 0; }
        }

        public string Host {
            get { return host; }
            private set { host = value; }
        }

        public ChannelType ChannelType {
            get { return channelType; }
            set { channelType = value; }
        }

        public SecurityMode? SecurityMode {
            get { return securityMode; }
            set { securityMode = value; }
        }

        /// <value>
        ///     <para>The account.</para>
        /// </value>
        public NetworkCredential Account {
            get { return account; }
            private set { account = value; }
        }

        /// <value>
        ///     <para>The validate credentials on connect.</para>
        /// </value>
        /// <remarks>
        ///   <para>The validateCredentialsOnConnect tag allows using client a externally defined identity. (Applies only to NegotiateAuthenticationClientSecurity and SspiAuthenticationClientSecurity security providers.) Setting the clientCredentials tag to false can be useful in cases where performing the validation is expensive and so it should only be done based on a server's particular requirements. For more information, see Security Overview.</para>
        /// </remarks>
        public bool ValidateCredentialsOnConnect {
            get { return validateCredentialsOnConnect; }
            set { validateCredentialsOnConnect = value; }
        }

        /// <summary>
        /// Takes the port from the security mode and overwrites any explicit Port without changing
        /// portWasSet. SecurityMode must be set first, or this throws.
        /// </summary>
        internal void SetPortBySecurity()
        {
            if (!securityMode.HasValue) throw new ArgumentNullException("SecurityMode");
            switch (securityMode.Value)
            {
                case Jalderia.Base.SecurityMode.None:
                    port = JalderiaInfrastructure.Port;
                    break;
                case Jalderia.Base.SecurityMode.Sc:
                    port = JalderiaInfrastructure.PortSc;
                    break;
                case Jalderia.Base.SecurityMode.Ad:
                    port = JalderiaInfrastructure.PortAd;
                    break;
                default:
                    throw new NotSupportedException(string.Format("SecurityMode: {0}", securityMode.Value));
            }
        }

        public override string ToString()
        {
            // Logs the user name and domain only, never the password. Blank values appear as
            // Empty.
            string accountInfo = account != null
                ? string.Format("UserName = '{0}'; Domain = '{1}'", string.IsNullOrWhiteSpace(account.UserName) ? "Empty" : account.UserName, 
                string.IsNullOrWhiteSpace(account.Domain) ? "Empty" : account.Domain) : "null";
            return string.Format("Host = '{0}'; " + 
                "Port = '{1}'; " + 
                "Channel type = '{2}'; " + 
                "Security mode = '{3}'; " + 
                "Validate credentials = '{4}'; " + 
                "Port was set = '{5}'; " + 
                "Account = [{6}]", host, port, channelType, securityMode, validateCredentialsOnConnect, portWasSet, accountInfo);
        }
    }
}
