using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Common part of the client secure channel sinks: the remoting client registry, the server
    /// address the sink serves and its trace source.
    /// </summary>
    public abstract class BaseSecureClientChannelSink : BaseChannelSinkWithProperties
    {
        protected readonly RemotingClient current;
        protected readonly String host;
        protected readonly TraceSource traceSource;

        protected BaseSecureClientChannelSink(String host, TraceSource traceSource)
        {
            this.host = host;
            this.traceSource = traceSource;
            this.current = RemotingClient.Current;
        }

        /// <summary>
        /// Client machine name sent to the server with the authentication info.
        /// </summary>
        protected static String GetMachineName()
        {
            return Environment.MachineName;
        }

        protected SecureTransaction GetCurrentTransaction(ITransportHeaders responseHeaders, Stream responseStream)
        {
            return responseHeaders.ReadTransactionState(this.traceSource, responseStream);
        }
    }
}
