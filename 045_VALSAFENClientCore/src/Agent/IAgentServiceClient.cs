/*
 * Contract for a client of the agent service. It covers connection state with established and lost
 * events, notifications of running and completed backups, and the request queue. It also carries
 * commands to cancel backups, clean the cache, check write permission, reload throttling and
 * scheduling settings, pause or resume the backup queue and pull remote policies.
 * ICrossHostContext exposes an event bus and an SDK callback manager.
 */
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Events;
using System;
using System.ServiceModel;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.SDK;

namespace VALSAFEN.Client.Core.Agent
{
    public interface IAgentServiceClient
    {
        event EventHandler ConnectionEstablished;

        event EventHandler ConnectionLost;

        event Action<string, BackupType> BackupRunning;

        event EventHandler<BackupCompletedEventArgs> BackupCompleted;

        bool IsConnected
        {
            get;
        }

        bool IsDisconnected
        {
            get;
        }

        /// <summary>
        /// Each entry pairs a string with a BackupType, the same shape as the BackupRunning event's
        /// arguments.
        /// </summary>
        IEnumerable<Tuple<string, BackupType>> RunningBackups
        {
            get;
        }

        IReadOnlyCollection<Request> GetQueue();

        void CleanupCache(CleanupCacheRequest request);

        void CancelBackups(string userName);

        bool ProcessHasWritePermission(ProcessHasWritePermissionRequest request);

        void ReloadThrottlingSettings();

        void ReloadSchedulingSettings();

        void PauseBackupQueue(long autoResumeTimeMs);

        void ResumeBackupQueue();
        void Init();
        void PullRemotePolicies();
    }

    public interface ICrossHostContext
    {
        IEventBus AgentEventBus { get; }
        CallbackManager SdkCallbackManager { get; }
    }
}
