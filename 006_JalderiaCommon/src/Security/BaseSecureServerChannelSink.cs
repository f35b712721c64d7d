using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Common part of the server secure channel sinks. The sinks complete every call
    /// synchronously, so the response path only hands on.
    /// </summary>
    public abstract class BaseSecureServerChannelSink : BaseChannelSinkWithProperties
    {
        public IServerChannelSink NextChannelSink { get; protected set; }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            sinkStack.AsyncProcessResponse(msg, headers, stream);
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
        {
            return null;
        }

        /// <summary>
        /// Answers the client with the error: no transaction header, the exception serialized in
        /// the stream (CryptoHelper.ReadTransactionState throws it again on the client).
        /// </summary>
        protected ServerProcessing SendErrorToClient(IMessage requestMsg, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream, Exception ex)
        {
            responseMsg = null;
            responseHeaders = new TransportHeaders();
            var stream = new MemoryStream();
            try
            {
                new BinaryFormatter().Serialize(stream, ex);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                stream.SetLength(0);
                new BinaryFormatter().Serialize(stream, new Exception(ex.Message));
            }
            stream.Position = 0;
            responseStream = stream;
            return ServerProcessing.Complete;
        }
    }
}
