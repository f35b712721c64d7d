/*
 * Builds a server sink chain in which a debug sink wraps the sink produced by the next provider.
 * JalderiaSlimServerSink is a pass-through base that forwards each call unchanged to the sink it
 * wraps. JalderiaDebugServerSink overrides only the synchronous ProcessMessage. It times that call
 * and adds the elapsed duration as the "dbg_time" response header, which
 * MicrosoftBasedSecureClientChannelSink copies into the call context.
 */
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
    public class JalderiaDebugServerSinkProvider : IServerChannelSinkProvider
    {
        private IServerChannelSinkProvider nextProvider;

        public IServerChannelSinkProvider Next { get {return nextProvider; } set { nextProvider = value;
                                            } }

        /// <summary>
        /// Contributes nothing to the channel data store.
        /// </summary>
        public void GetChannelData(IChannelDataStore channelData)
        {
        }

        /// <summary>
        /// Next must be set before this is called, since the inner sink comes from nextProvider. If
        /// that provider returns null, the sink constructor throws ArgumentNullException.
        /// </summary>
        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            return new JalderiaDebugServerSink(nextProvider.CreateSink(channel));
        }
    }

    public class JalderiaSlimServerSink : BaseChannelSinkWithProperties, IServerChannelSink
    {
        private IServerChannelSink nextSink;

        public JalderiaSlimServerSink(IServerChannelSink sink)
        {
            if (sink == null)
            {
                throw new System.ArgumentNullException("sink");
            }
            nextSink = sink;
        }
     
        public IServerChannelSink NextChannelSink
        {
            get { return nextSink; }
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage message, ITransportHeaders responseHeaders)
        {
            return nextSink.GetResponseStream(sinkStack, state, message, responseHeaders);
        }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage message, ITransportHeaders responseHeaders, Stream responseStream)
        {
            nextSink.AsyncProcessResponse(sinkStack, state, message, responseHeaders, responseStream);            
        }

        /// <summary>
        /// Virtual so that derived sinks can wrap the forwarded synchronous call.
        /// </summary>
        public virtual ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMessage, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMessage, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            return nextSink.ProcessMessage(sinkStack, requestMessage, requestHeaders, requestStream, out responseMessage, out responseHeaders, out responseStream);
        }
    }

    public class JalderiaDebugServerSink : JalderiaSlimServerSink
    {
        public JalderiaDebugServerSink(IServerChannelSink sink) : base (sink)
        {
        }

        public override ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMessage, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMessage, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            ServerProcessing serverProcessing;
            double duration;
            // Duration is read inside the using block, so it covers only the forwarded call and is
            // taken before the chronograph is disposed.
            using (var chronograph = new Chronograph(null))
            {
                serverProcessing = base.ProcessMessage(sinkStack, requestMessage, requestHeaders, requestStream, out responseMessage, out responseHeaders, out responseStream);
                duration = chronograph.Duration;
            }
            // The inner sink may leave the response headers null, so new ones are created to carry
            // the timing value.
            if (responseHeaders == null)
            {
                responseHeaders = new TransportHeaders();
            }
            // Added after the inner call returns, so it is set on every synchronous response,
            // including error responses.
            responseHeaders.SetValue("dbg_time", duration); 

            return serverProcessing;
        }
        
    }
}
