/*
 * Builds a WCF client channel for contract T from a URL and owns its shutdown. The constructor
 * first derives every timeout from one base value. It then builds a custom binding with a text
 * encoder followed by an HTTP or HTTPS transport, chosen by the URL prefix. Next it attaches
 * ThrottlingBehavior so requests raise the static inspector event. It picks the serializer
 * settings from T's EndpointIdentifierAttribute. Finally it creates the channel that Channel
 * exposes. Dispose and Abort end that single channel, after which Channel is unusable.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Xml;

namespace VALSAFEN.Contracts.Shared
{
    /// <summary>
    /// Wrapper around WebService client instance that implements automatic Dispose on object release.
    /// So that channel instances can be closed or aborted correctly depending on their state.
    /// </summary>
    public sealed class WebService<T> : IWebService<T>, IDisposable
    {
        private readonly IClientChannel _channel;
        private const int MaxValue = int.MaxValue;
        /// <summary>
        /// Base timeout in seconds. Each timeout property adds its own offset to it, so with the
        /// default of 600 they are 600, 605, 610, 615 and 620 seconds.
        /// </summary>
        private readonly int _timeoutSec;

        public TimeSpan OpenTimeout { get { return TimeSpan.FromSeconds(_timeoutSec); } }
        public TimeSpan CloseTimeout { get { return TimeSpan.FromSeconds(_timeoutSec + 5); } }
        public TimeSpan ReceiveTimeout { get { return TimeSpan.FromSeconds(_timeoutSec + 10); } }
        public TimeSpan SendTimeout { get { return TimeSpan.FromSeconds(_timeoutSec + 15); } }
        public TimeSpan OperationTimeout { get { return TimeSpan.FromSeconds(_timeoutSec + 20); } }

        /// <summary>
        /// Via is the address the channel actually sends to.
        /// </summary>
        public Uri Address { get { return _channel.Via; } }

        public WebService(string url, MessageVersion messageVersion, int timeoutSec = 600)
        {
            _timeoutSec = timeoutSec;
            // This runs after _timeoutSec is stored. Both a null and an empty URL throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException("url"); }
            var isHttps = url.StartsWith("https", StringComparison.InvariantCultureIgnoreCase);

            // Maximum reader quotas remove the limits on string length, array length and depth
            // when reading large replies.
            BindingElement textEncoding = new TextMessageEncodingBindingElement
            {
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                MessageVersion = messageVersion,
                WriteEncoding = Encoding.UTF8,
            };

            // The transport element must be added after the encoder because a custom binding
            // expects the transport last.
            BindingElement transport;
            if (isHttps)
            {
                transport = new HttpsTransportBindingElement
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    MaxBufferSize = MaxValue,
                    KeepAliveEnabled = false
                };
            }
            else
            {
                transport = new HttpTransportBindingElement
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    MaxBufferSize = MaxValue,
                    KeepAliveEnabled = false
                };
            }

            // The binding timeouts come from the properties above, so all of them scale with
            // timeoutSec.
            var binding = new CustomBinding
            {
                OpenTimeout = OperationTimeout,
                CloseTimeout = CloseTimeout,
                ReceiveTimeout = ReceiveTimeout,
                SendTimeout = SendTimeout,
            };
            binding.Elements.Add(textEncoding);
            binding.Elements.Add(transport);

            var endpointAddress = new EndpointAddress(url);

            var channelFactory = new ChannelFactory<T>(binding, endpointAddress);
            // Adds one ThrottlingMessageInspector to this factory's endpoint, so
            // OnBeforeRequestSent fires for each call on this channel.
            channelFactory.Endpoint.EndpointBehaviors.Add(new ThrottlingBehavior());

            var customAttributes = typeof(T).GetCustomAttributes(typeof(EndpointIdentifierAttribute), false);
            var attribute = (customAttributes.FirstOrDefault() as EndpointIdentifierAttribute);
            // A contract with no attribute is treated like Xml. Each operation gets an
            // XmlSerializer behavior, created if absent, with SupportFaults turned on.
            if (attribute == null || attribute.SerializerType == EndpointIdentifierAttribute.SerializerTypes.Xml)
            {
                foreach (var op in channelFactory.Endpoint.Contract.Operations)
                {
                    var xmlSerializerBehavior = op.Behaviors.Find<XmlSerializerOperationBehavior>();
                    if (xmlSerializerBehavior == null)
                    {
                        xmlSerializerBehavior = new XmlSerializerOperationBehavior(op);
                        op.Behaviors.Add(xmlSerializerBehavior);
                    }
                    xmlSerializerBehavior.XmlSerializerFormatAttribute.SupportFaults = true;
                }
            }
            else
            {
                // For every other serializer type, the DataContractSerializer object graph item
                // limit is raised to int.MaxValue.
                channelFactory.SetMaxObjectItemsInGraph();
            }

            // Behaviors have to be configured before this call, because creating a channel opens
            // the factory.
            _channel = (IClientChannel)channelFactory.CreateChannel();
            _channel.OperationTimeout = OperationTimeout;
            // Channel and _channel are the same proxy object, seen through the contract type and
            // through IClientChannel.
            Channel = (T)_channel;
        }

        #region IService Members

        public T Channel { get; private set; }

        /// <summary>
        /// Performs channel shutdown.
        /// <see cref="Channel" /> instance should be treated as unusable after call to this method.
        /// </summary>
        public void Abort()
        {
            _channel.Abort();
        }

        /// <summary>
        /// Performs graceful channel shutdown.
        /// <see cref="Channel" /> instance should be treated as unusable after call to this method.
        /// </summary>
        public void Dispose()
        {
            // Close on a faulted channel throws, so a faulted channel is aborted instead. Every
            // other state gets a graceful Close, which can still throw, for example when
            // CloseTimeout expires.
            switch (_channel.State)
            {
                case CommunicationState.Faulted:
                    _channel.Abort();
                    break;
                default:
                    _channel.Close();
                    break;
            }
        }

        #endregion
    }
}
