/*
 * Builds the server sink for a remoting channel according to the configured SecurityMode.
 * Integrated wraps the next sink in MicrosoftBasedSecureServerChannelSink, Plain wraps it in
 * SecureServerChannelSink, and None returns the next sink unchanged. CreateSink(channel) first
 * builds the rest of the chain from Next and then wraps the result.
 */
namespace Jalderia.Common.Security
{
    using System;
    using System.Diagnostics;
    using System.Runtime.Remoting.Channels;

    using Jalderia.Base;
    using Jalderia.Base.Tracing;

    public class SecureServerChannelSinkProvider : IServerChannelSinkProvider
    {
        private readonly SecurityMode securityMode;
        private readonly TraceSource traceSource;

        public SecureServerChannelSinkProvider(SecurityMode securityMode, ITokens tokenService, TraceSource sinkTraceSource)
        {
            // A null token service is accepted, and it is traced only when a trace source was
            // supplied.
            if (tokenService == null && sinkTraceSource != null)
            {
                sinkTraceSource.TraceMessage(TraceEventType.Information, "Create secure server sink providere without token service");
            }

            this.TokenServices = tokenService;
            this.securityMode = securityMode;
            this.traceSource = sinkTraceSource;
        }

        public IServerChannelSinkProvider Next { get; set; }

        public ITokens TokenServices { get; private set; }

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            if (this.Next == null)
            {
                // With no Next provider, the secure sink is created with a null successor, and in
                // None mode the result is null.
                return CreateSink((IServerChannelSink)null);
            }

            IServerChannelSink nextChannelSink;
            // If the next provider returns null, null is returned instead of a secure sink.
            return (nextChannelSink = this.Next.CreateSink(channel)) == null ? null : CreateSink(nextChannelSink);
        }

        private IServerChannelSink CreateSink(IServerChannelSink nextSink)
        {
            switch(this.securityMode)
            {
                case SecurityMode.Integrated:
                    return new MicrosoftBasedSecureServerChannelSink(nextSink, this.TokenServices, this.traceSource);
                case SecurityMode.Plain:
                    return new SecureServerChannelSink(nextSink, this.TokenServices, this.traceSource);
                case SecurityMode.None:
                    return nextSink;
                default:
                    // Any other mode value throws NotSupportedException naming that value.
                    throw new NotSupportedException(string.Format("SecurityMode: {0}", securityMode));
            }
        }

        /// <summary>
        /// This provider contributes no channel data.
        /// </summary>
        public void GetChannelData(IChannelDataStore channelData)
        {
        }
    }
}
