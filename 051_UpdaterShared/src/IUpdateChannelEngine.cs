/*
 * Contract for an engine that checks a product's update channel for a newer version and runs the
 * update, reporting progress and completion through events; UpdaterApplicationWrapper implements
 * it with a separate updater process.
 */
using System;

using System.Threading;

namespace Updater.Shared
{
    public interface IUpdateChannelEngine : IDisposable
    {
        event EventHandler UpdateCompleted;

        event EventHandler<UpdateProgressEventArgs> UpdateProgress;

        Uri BaseUri { get; }

        string ProductName { get; }

        void CheckAndStartUpdateProcess(Version installedClientVersion, Version installedProductVersion, string accountName, int entityId, string buildType,
            Version targetVersion, CancellationToken cancel);

        Version FindUpdate(Version installedClientVersion, Version installedProductVersion, string accountName, int entityId, string buildType, UpdateTypes? updateType);
    }
}
