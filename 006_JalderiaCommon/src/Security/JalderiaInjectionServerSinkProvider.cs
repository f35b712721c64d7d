using System.Runtime.Remoting.Channels;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Represents a provider that creates the <see cref="JalderiaContextServerSink"/> context injection server channel sink.
    /// </summary>
    public class JalderiaInjectionServerSinkProvider : IServerChannelSinkProvider
    {
        private IServerChannelSinkProvider nextProvider;

        public IServerChannelSinkProvider Next
        {
            get { return nextProvider; }
            set { nextProvider = value; }
        }

        public void GetChannelData(IChannelDataStore channelData)
        {
            // do nothing
        }

        /// <summary>
        /// Next must be assigned before the channel calls this. The sink built by the following
        /// provider is wrapped in the context sink.
        /// </summary>
        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            return new JalderiaContextServerSink(nextProvider.CreateSink(channel));
        }
    }
}
