/*
 * Keeps one client proxy to the agent over a local named pipe and hands it out, building a new one
 * whenever the cached proxy is missing or not open. Channel() is the entry point and relies on
 * NewAgentProxy() to create and open each proxy. The connection is duplex, and the agent's
 * callbacks go to a nested monitor whose methods are all empty, so every notification is accepted
 * and dropped.
 */
using System;
using System.Threading;
using System.Reflection;

using System.ServiceModel;
using System.ServiceModel.Channels;

using DorbeVex.Common.Logging;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio;

namespace DorbeVex.ObraLio.Service
{
    internal class ObraLioChannel
    {
        private static readonly ILog log = LogManager.GetLog(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Callback target for the duplex channel; with empty bodies, the agent can call back
        /// without errors and nothing is recorded.
        /// </summary>
        private class AgentServiceMonitor : IAgentMonitor
        {
            #region IAgentMonitor Members

            public void Notify(MessageType messageType, string message)
            {
            }

            public void StatusChanged(AgentStatus status)
            {
            }

            #endregion

            #region IAgentMonitor Members


            public void Ping()
            {
            }

            public void UploadedFileFailed(long size)
            {
            }

            public void Started(string file, long totalSize)
            {
            }

            public void ChunkUploaded(long chunkSize)
            {
            }

            public void Uploaded(string path, long fileSize)
            {
            }

            public void Failed(string path, long fileSize)
            {
            }

            public void Status(string file, FileStatus status)
            {
            }

            public void Unchanged(long[] fileSizes)
            {
            }

            public void Changed(long[] fileSizes)
            {
            }

            public void NewFile(long[] fileSizes)
            {
            }

            public void SetBackupInfo(BackupSummary backupInfo)
            {
            }

            public void BytesProcessed(long chunkSize)
            {
            }

            public void BackupSessionStarted()
            {
            }

            public void BackupSessionCompleted()
            {
            }

            #endregion
        }

        /// <summary>
        /// One monitor instance serves as the callback object for every proxy this class creates.
        /// </summary>
        private readonly IAgentMonitor monitor = new AgentServiceMonitor();

        /// <summary>
        /// Null until the first Channel() call; replaced whenever its state is anything other than
        /// Opened.
        /// </summary>
        private IAgent channel;

        public ObraLioChannel()
        {
        }

        public IAgent Channel()
        {
            if (this.channel == null)
            {
                this.channel = NewAgentProxy();
            }
            ICommunicationObject proxy = channel as ICommunicationObject;
            if (proxy != null)
            {
                // A faulted proxy cannot be reused, and Abort tears it down without a close
                // handshake; since Faulted is not Opened, the next check then replaces it.
                if (proxy.State.Equals(CommunicationState.Faulted))
                    proxy.Abort();
                if (!proxy.State.Equals(CommunicationState.Opened))
                    channel = NewAgentProxy();
            }
            return channel;
        }

        private IAgent NewAgentProxy()
        {           
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);

            // The chained assignment gives all four timeouts TimeSpan.MaxValue, so the binding
            // never ends a call or idle connection on time.
            binding.ReceiveTimeout =
            binding.SendTimeout =
            binding.OpenTimeout =
            binding.CloseTimeout = TimeSpan.MaxValue;

            // Both limits get the same value because buffered transfer requires them to match.
            binding.MaxReceivedMessageSize = 5000000;
            binding.MaxBufferSize = 5000000;

            ChannelFactory<IAgent> pipeFactory = new DuplexChannelFactory<IAgent>(
                monitor,
                binding,
                new EndpointAddress(Urls.UploadAgentUrl));

            IAgent result = pipeFactory.CreateChannel();
            ICommunicationObject co = (ICommunicationObject)result;
            
            // After Open returns, the loop polls every 10 ms while the state still reads Opening.
            co.Open();
            
            // wait while the proxy is still opening
            
            while (co.State == CommunicationState.Opening)
            {
                Thread.Sleep(10);
            }

            return result;
        }
    }
}
