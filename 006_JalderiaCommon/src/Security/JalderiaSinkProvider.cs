using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using Jalderia.Base;
using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Provides methods for creating jalderia sink provider chains.
    /// </summary>
    public static class JalderiaSinkProvider
    {
        /// <summary>
        /// Returns provider for JALDERIA server sink chain that contains custom tokens.
        /// </summary>
        /// <param name="securityMode">Current JALDERIA security mode.</param>
        /// <param name="tokens">Token holder.</param>
        public static IServerChannelSinkProvider GetServerProvider(SecurityMode securityMode, ITokens tokens)
        {
            // tokens may be null; the trace source is then null too.
            var traceSource = tokens == null ? null : tokens.TokenTraceSource;
            return GetServerProviderInternal(securityMode, tokens, traceSource);
        }

        /// <summary>
        /// Returns provider for JALDERIA server sink chain. There is no custom token containing,
        /// so do not use it for Activation needs.
        /// </summary>
        /// <param name="securityMode">Current JALDERIA security mode.</param>
        /// <param name="traceSource">Server trace source for debug information.</param>
        public static IServerChannelSinkProvider GetServerProvider(SecurityMode securityMode, TraceSource traceSource)
        {
            // Never passes tokens, so the authorisation sink is never added on this path.
            return GetServerProviderInternal(securityMode, null, traceSource ?? new TraceSource("StubServerSink"));
        }

        /// <summary>
        /// Resulting order: [secure] → binary formatter → injection → [authorisation] → [debug].
        /// The bracketed sinks depend on security mode, tokens and debug mode.
        /// </summary>
        private static IServerChannelSinkProvider GetServerProviderInternal(
            SecurityMode securityMode,
            ITokens tokens,
            TraceSource traceSource)
        {
            IServerChannelSinkProvider formatterProvider;
            IServerChannelSinkProvider injectionProvider = new JalderiaInjectionServerSinkProvider();
            IServerChannelSinkProvider binarySinkProvider = new BinaryServerFormatterSinkProvider
                {
                    TypeFilterLevel = TypeFilterLevel.Full,
                    Next = injectionProvider
                };
            formatterProvider = binarySinkProvider;

            IServerChannelSinkProvider debugProvider = null;
            if (JalderiaRemotingDebug.Instance.IsDebugMode)
            {
                debugProvider = new JalderiaDebugServerSinkProvider();
                // The debug sink is appended after injection. If authorisation is inserted below,
                // it forwards to debug, so debug stays last.
                injectionProvider.Next = debugProvider;
            }

            if (SecurityModeHelper.IsSecurityEnabled(securityMode))
            {
                // secure server
                var secureProvider = new SecureServerChannelSinkProvider(securityMode, tokens, traceSource)
                    {
                        Next = formatterProvider
                    };
                if (tokens != null)
                {
                    // authority server, stub/agent
                    var authorisationProvider = new AuthorisationServerChannelSinkProvider(traceSource, tokens);
                    injectionProvider.Next = authorisationProvider;
                    if (JalderiaRemotingDebug.Instance.IsDebugMode)
                    {
                        authorisationProvider.Next = debugProvider;
                    }
                }
                // The secure provider becomes the head, so it handles each message before the
                // formatter.
                formatterProvider = secureProvider;
            }

            return formatterProvider;
        }

        /// <summary>
        /// Return provider for JALDERIA client sink chain.
        /// </summary>
        /// <param name="machineName">Id of remote Machine object.</param>
        /// <param name="securityMode">Current JALDERIA security mode.</param>
        /// <param name="credentialProvider">Object that provides credentials
        /// for establishing secure connection.</param>
        /// <param name="clientSinkTraceSource">Client trace source for debug.</param>
        public static IClientChannelSinkProvider GetClientProvider(
            string machineName,
            SecurityMode securityMode, 
            ICredentialProvider credentialProvider,
            TraceSource clientSinkTraceSource)
        {
            clientSinkTraceSource = clientSinkTraceSource ?? new TraceSource("StubClientSink");

            // An empty provider substitutes for null here only. The secure provider below still
            // receives the original, possibly null, credentialProvider.
            RemotingClient.Current.SetRemotingInfo(
                string.Empty,
                securityMode,
                credentialProvider ?? new EmptyCredentialsProvider());
            var secureProvider = new SecureClientChannelSinkProvider(securityMode, credentialProvider,
                clientSinkTraceSource, machineName);
            
            // Head of the client chain, with the secure provider after it. It traces to the
            // remoting debug source, not clientSinkTraceSource.
            return new JalderiaExceptionUpdaterSinkProvider(machineName, JalderiaRemotingDebug.Instance.TraceSource,
                JalderiaRemotingDebug.Instance.IsDebugMode)
                       {
                           Next = secureProvider
                       };
        }
    }
}
