/*
 * Describes the client side of the agent service. It exposes connection state and events, notices
 * of running and completed backups, and queue inspection and control: pause with an auto-resume
 * time, resume, and cancel by user name. It also sends requests to reload throttling and
 * scheduling settings and to pull remote policies. IAgentServiceClientFactory is the declared way
 * to get an instance.
 */
using System;
using System.Collections.Generic;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library
{
    public delegate void AsyncMethodCaller();

// ReSharper disable InconsistentNaming
    public interface IAgentServiceClient
    {
        event EventHandler ConnectionEstablished;

        event EventHandler ConnectionLost;

        event Action<string, BackupType> BackupRunning;

        event EventHandler<BackupCompletedEventArgs> BackupCompleted;

        bool IsConnected { get; }

        /// <summary>
        /// IsConnected and IsDisconnected are separate members, so callers should not assume that
        /// one is simply the negation of the other.
        /// </summary>
        bool IsDisconnected { get; }

        IEnumerable<Tuple<string, BackupType>> RunningBackups { get; }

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

    public interface IAgentServiceClientFactory
    {
        IAgentServiceClient CreateAgentServiceClient();
    }
}
