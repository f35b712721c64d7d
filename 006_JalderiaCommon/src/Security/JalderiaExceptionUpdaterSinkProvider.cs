/*
 * Client sink provider that first builds the rest of the chain through Next and then wraps it in a
 * JalderiaBinaryClientFormatterSink. It passes on the source machine name, the target URL and the
 * debug trace settings.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Puts a JalderiaBinaryClientFormatterSink in front of the next client sink in the chain.
    /// </summary>
    public class JalderiaExceptionUpdaterSinkProvider : BinaryClientFormatterSinkProvider, IClientChannelSinkProvider
    {       
        /// <summary>
        /// Keys under which the client formatter sink stores connection details in an exception's
        /// Data dictionary.
        /// </summary>
        public enum InfoKeys
        {
            SourceMachine,
            DestinationMachine,
            DestinationPort,
        }

        private readonly string sourceMachine;
        private readonly TraceSource traceSource;
        private readonly bool debugMode;

        public JalderiaExceptionUpdaterSinkProvider(string sourceMachine) : this(sourceMachine, null, false) {}

        public JalderiaExceptionUpdaterSinkProvider(string sourceMachine, TraceSource traceSource, bool debugMode) {
            this.traceSource = traceSource;
            this.sourceMachine = sourceMachine;
            this.debugMode = debugMode;
            // As in the sink, debug mode is dropped when there is no trace source.
            if (this.traceSource == null) this.debugMode = false;
        }

        public IClientChannelSink CreateSink(IChannelSender channelSenderData, string url, object remoteChannelData) {
            // Next must already hold the following provider in the chain, which the remoting
            // channel sets up when it builds the providers.
            IClientChannelSink nextSink = Next.CreateSink(channelSenderData, url, remoteChannelData);
            return new JalderiaBinaryClientFormatterSink(nextSink, sourceMachine, url, traceSource, debugMode);
        }
    }
}
