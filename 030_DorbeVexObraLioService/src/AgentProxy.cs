/*
 * Hands out a WCF duplex channel to the agent service, creating it on first use and replacing it
 * whenever it is no longer Opened. Channel is the entry point and calls NewAgentProxy, which
 * builds the channel from the shared binding and the upload agent URL, opens it and waits for
 * opening to end. Callbacks from the service go to a private monitor whose methods do nothing.
 */
using System;
using System.ServiceModel;
using System.Threading;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Service
{
    public class AgentProxy
    {
        /// <summary>
        /// Cached channel: null until the first Channel call, then replaced whenever it leaves the
        /// Opened state.
        /// </summary>
        private IAgent proxy;

        /// <summary>
        /// Callback instance for the duplex factory, so every message the service sends back is
        /// received and dropped.
        /// </summary>
        private readonly IAgentMonitor monitor = new NullMonitor();

        public IAgent Channel()
        {
            if (proxy == null)
            {
                proxy = NewAgentProxy();
            }

            // Channels made by a ChannelFactory implement ICommunicationObject; if the cast gave
            // null, the cached proxy would be returned without any state check.
            ICommunicationObject communication = proxy as ICommunicationObject;
            if (communication != null && !communication.State.Equals(CommunicationState.Opened))
            {
                // A faulted channel cannot be closed gracefully, so it is aborted to free its
                // resources. A channel in another non-Opened state, such as Closed, is simply
                // replaced.
                if (communication.State.Equals(CommunicationState.Faulted))
                {
                    communication.Abort();
                }

                proxy = NewAgentProxy();
            }
            
            return proxy;
        }

        private IAgent NewAgentProxy()
        {
            IAgent agent = new DuplexChannelFactory<IAgent>(monitor, AgentBinding.CreateBinding(),
                                                            new EndpointAddress(Urls.UploadAgentUrl)).CreateChannel();

            IClientChannel channel = (IClientChannel) agent;

            channel.OperationTimeout = TimeSpan.FromSeconds(60); // big enough to load resources files for some time
            channel.Open();

            // Open blocks until it finishes, so this loop normally exits at once. It re-checks
            // every 10 ms while the state is still Opening.
            while (channel.State == CommunicationState.Opening)
            {
                Thread.Sleep(10);
            }
            
            return agent;
        }

        private class NullMonitor : IAgentMonitor
        {
            public void Notify(MessageType messageType, string message)
            {
            }

            public void StatusChanged(AgentStatus status)
            {
            }

            public void Ping()
            {
            }

            public void UploadedFileFailed(long size)
            {
            }

            public void SetBytesToProcess(long size)
            {
            }

            public void DatabaseUploaded(string name)
            {
            }

            public void FileProcessed(string name, long size)
            {
            }

            public void DatabaseUnavailable(string dbName)
            {
            }

            public void FileStarted(string file, long totalSize, FileStatus fileStatus)
            {
            }

            public void BytesUploaded(long chunkSize)
            {
            }

            public void Uploaded(string path, long fileSize)
            {
            }

            public void FileFailed(string path, long fileSize)
            {
            }

            public void FileStatus(string file, FileStatus status)
            {
            }

            public void UnchangedFiles(long filesCount, long filesSize)
            {
            }

            public void ChangedFiles(long filesCount, long fileSizes)
            {
            }

            public void NewFiles(long filesCount, long fileSizes)
            {
            }

            public void SetBackupSummary(BackupSummary summary)
            {
            }

            public void BytesProcessed(long chunkSize)
            {
            }

            public void BackupSessionStarted(BackupType type)
            {
            }

            public void BackupSessionCompleted(string error)
            {
            }
        }
    }
}
