using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// Agent and monitor must both build their channels from this binding, so encoding and
    /// transport match on each side.
    /// </summary>
    public static class AgentBinding
    {
        public static Binding CreateBinding()
        {
            BinaryMessageEncodingBindingElement encoding = new BinaryMessageEncodingBindingElement();
            encoding.ReaderQuotas.MaxArrayLength = 999999999;
            encoding.ReaderQuotas.MaxDepth = 999999999;
            encoding.ReaderQuotas.MaxStringContentLength = 999999999;
            encoding.ReaderQuotas.MaxBytesPerRead = 999999999;
            encoding.ReaderQuotas.MaxNameTableCharCount = 999999999;

            // In buffered mode WCF requires MaxBufferSize to equal MaxReceivedMessageSize; both
            // are 2147483647, which is int.MaxValue.
            var pipeBindingElement = new NamedPipeTransportBindingElement
                                         {
                                             ChannelInitializationTimeout = TimeSpan.FromSeconds(60),
                                             MaxReceivedMessageSize = 2147483647L,
                                             MaxBufferSize = int.MaxValue,
                                             MaxBufferPoolSize = 2147483647L,
                                             TransferMode = TransferMode.Buffered,
                                         };

            // The UploadAgentUrl setting chooses the transport: a net.tcp address gets the same
            // settings over TCP (Mono has no duplex named pipes).
            ConnectionOrientedTransportBindingElement transport = pipeBindingElement;
            if (Urls.UploadAgentUrl.StartsWith(Uri.UriSchemeNetTcp + ":", StringComparison.OrdinalIgnoreCase))
            {
                transport = new TcpTransportBindingElement
                                {
                                    ChannelInitializationTimeout = pipeBindingElement.ChannelInitializationTimeout,
                                    MaxReceivedMessageSize = pipeBindingElement.MaxReceivedMessageSize,
                                    MaxBufferSize = pipeBindingElement.MaxBufferSize,
                                    MaxBufferPoolSize = pipeBindingElement.MaxBufferPoolSize,
                                    TransferMode = pipeBindingElement.TransferMode,
                                };
            }

            // A ReceiveTimeout of int.MaxValue ms (the longest time Mono's listener can wait for the
            // next client) keeps an idle session and its callback channel open for about 24 days.
            // SendTimeout caps every request-reply call, callbacks included, at 60 seconds.
            return new CustomBinding(encoding, transport)
                   {
                       ReceiveTimeout = TimeSpan.FromMilliseconds(int.MaxValue),
                       SendTimeout = TimeSpan.FromSeconds(60),
                       OpenTimeout = TimeSpan.FromSeconds(60),
                       CloseTimeout = TimeSpan.FromSeconds(60)
                   };
        }
    }
}
