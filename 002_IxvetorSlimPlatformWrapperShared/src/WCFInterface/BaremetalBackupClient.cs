using System;
using System.Diagnostics;
using System.ServiceModel;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface
{
    /// <summary>
    /// The client of the engine host's backup service (001's wrapper in Wcf mode) at <see cref="URLs.BaremetalBackupUrl"/>
    /// with <see cref="BaremetalBackupBinding"/>; the host's job events come to the callback it is made with.
    /// </summary>
    public class BaremetalBackupClient : IBaremetalClientCommon, IBaremetalServiceBackup
    {
        private readonly InstanceContext _callback;
        private DuplexChannelFactory<IBaremetalServiceBackup> _factory;
        private IBaremetalServiceBackup _channel;

        public BaremetalBackupClient(IBaremetalServiceCallback callback)
        {
            _callback = new InstanceContext(callback);
        }

        public bool IsConnected => ((ICommunicationObject)_channel)?.State == CommunicationState.Opened;
        public TraceListener Tracer { get; set; }

        public event EventHandler PipeConnectionEstablished;
        public event EventHandler PipeConnectionLost;

        /// <summary>
        /// Throws when no host listens: EndpointNotFoundException, or under Mono's net.tcp a SocketException.
        /// </summary>
        public void Connect()
        {
            _factory = new DuplexChannelFactory<IBaremetalServiceBackup>(_callback, BaremetalBackupBinding.CreateBinding(), URLs.BaremetalBackupUrl);
            try
            {
                _channel = _factory.CreateChannel();
                var channel = (ICommunicationObject)_channel;
                channel.Faulted += (s, e) => PipeConnectionLost?.Invoke(this, EventArgs.Empty);
                channel.Open();
            }
            catch
            {
                Disconnect();
                throw;
            }
            Tracer?.WriteLine("Connected to " + URLs.BaremetalBackupUrl);
            PipeConnectionEstablished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Aborts the session: Mono's net.tcp would wait out the close timeout on a duplex channel.
        /// </summary>
        public void Disconnect()
        {
            _factory?.Abort();
            _factory = null;
            _channel = null;
        }

        public SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request) => _channel.SubscribeCallback(request);

        public void StartBackup(JalleroCommandBackup jalleroCommandBackup) => _channel.StartBackup(jalleroCommandBackup);

        public void Stop() => _channel.Stop();

        public void Dispose() => Disconnect();
    }
}
