/*
 * Plugs Jalderia security into a remoting client sink chain. The constructor resets the shared
 * client identification once for the given machine name, so each new provider yields a new client
 * id. For each URL, CreateSink first builds the rest of the chain, then picks the sink type from
 * the configured security mode.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.Remoting.Channels;

using Jalderia.Base;
using Jalderia.Base.Tracing;

using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
    public class SecureClientChannelSinkProvider : IClientChannelSinkProvider
    {
        private readonly SecurityMode securityMode;
        private readonly ICredentialProvider credentialProvider;
        private readonly TraceSource traceSource;


        public SecureClientChannelSinkProvider(SecurityMode securityMode, ICredentialProvider credentialProvider, TraceSource clientTraceSource, String machineName)
        {
            this.securityMode = securityMode;
            this.credentialProvider = credentialProvider;
            this.traceSource = clientTraceSource;

            // A null or empty name becomes "Unknown".
            String clientMachine = String.IsNullOrEmpty(machineName) ? "Unknown": machineName;
            Guid oldClientId = RemotingClient.Current.ClientId;
            RemotingClient.Current.ResetIdentification(clientMachine);
            this.traceSource.TraceMessage(TraceEventType.Information, "Reset cleintId, old value = {0}, new value = {1} for machine {2}", oldClientId, RemotingClient.Current.ClientId, clientMachine);    
        }
        
        public IClientChannelSinkProvider Next { get; set; }

        public IClientChannelSink CreateSink(IChannelSender channel, String url, Object remoteChannelData)
        {
            var uri = new Uri(url);
            var host = uri.GetLeftPart(UriPartial.Authority);
            var hostName = uri.Host;
            if (Next == null)
            {
                // Without a next provider, a null next sink is passed on.
                return CreateSink(null, host, hostName);
            }
            IClientChannelSink nextSink = Next.CreateSink(channel, url, remoteChannelData);
            if (nextSink == null)
            {
                return null;
            }
            return CreateSink(nextSink, host, hostName);
        }

        /// <summary>
        /// Microsoft mode fills the next sink with credentials and then wraps it. Jalderia mode
        /// wraps it in SecureClientChannelSink. None returns the next sink unchanged, and any other
        /// mode throws NotSupportedException.
        /// </summary>
        private IClientChannelSink CreateSink(IClientChannelSink nextSink, String host, String hostName)
        {
            switch (securityMode)
            {
                case SecurityMode.Microsoft:
                    NetworkCredential credentials = null;
                    if (this.credentialProvider != null)
                    {
                        // Credentials for this host come first; if there are none, the provider's
                        // default credentials are used.
                        credentials = this.credentialProvider.GetCredentials(hostName) ?? this.credentialProvider.GetCredentials();
                    }
                    nextSink.FillMicrosoftBasedProperties(credentials, hostName);
                    return new MicrosoftBasedSecureClientChannelSink(nextSink, host, this.traceSource);
                case SecurityMode.Jalderia:
                    return new SecureClientChannelSink(nextSink, host, this.traceSource);
                case SecurityMode.None:
                    return nextSink;
                default:
                    throw new NotSupportedException(String.Format("SecurityMode: {0}", securityMode));
            }
        }
    }
}
