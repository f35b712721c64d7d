/*
 * Runs a recovery job. The convenience overload lists the recoverable files under one path of a
 * system, builds a run request from them and hands it to the base run, where StartJob sends it
 * unchanged.
 */
using System;
using System.Linq;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Tools.Runners
{
    public class RecoveryJobRunner : JobRunnerBase<RecoveryJobSessionContract, RunRecoveryJobRequest>
    {
        public RecoveryJobRunner(INorvolorClient client,
            Action<RecoveryJobSessionContract> onStarted = null,
            Action<RecoveryJobSessionContract> onProgress = null,
            Action<JobEventsContract> onEvents = null,
            Action<RecoveryJobSessionContract> onCompleted = null) : base(client, onStarted, onProgress, onEvents, onCompleted) { }

        protected override JobSessionContract StartJob(RunRecoveryJobRequest startJobArgs, CancellationToken cancel)
        {
            // The token is not consulted here; cancellation acts only through the base run's
            // registered cancel request.
            return Client.RunRecoveryJob(startJobArgs);
        }

        public void Run(IdentityContract identity, string systemName, string recoveryRootPath, RecoveryFilterContract filter,
            ConflictResolutionContract conflictResolution, bool includePath, string recoveryDestination, TimeSpan waitingTimeout)
        {
            // The path joins system name and root with a backslash, so systemName PC1 and root
            // Docs give PC1\Docs.
            var directoryInfoRequest = new GetRecoveryItemsRequest
            {
                Identity = identity,
                Path = $"{systemName}\\{recoveryRootPath}",
                Filter = filter
            };
            var directoryInfo = Client.GetRecoveryItems(directoryInfoRequest);

            // Only files from the listing are included, each cast to RecoveryItemContract; an
            // element of another type makes Cast throw InvalidCastException.
            var runJobRequest = new RunRecoveryJobRequest
            {
                Identity = identity,
                Items = directoryInfo.EnumerateFiles()
                    .Cast<RecoveryItemContract>()
                    .ToArray(),
                ConflictResolution = conflictResolution,
                IncludePath = includePath,
                RestoreDestination = recoveryDestination
            };
            // The whole request is the start argument; its GetIdentity result drives the callback
            // subscription and cancel request in the base run.
            Run(runJobRequest, waitingTimeout);
        }
    }
}
