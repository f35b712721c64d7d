/*
 * Runs a refresh recovery info job for an identity through the base run, with no extra overloads;
 * StartJob wraps the identity in the run request.
 */
using System;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Tools.Runners
{
    public class RefreshRecoveryInfoJobRunner : JobRunnerBase<RefreshRecoveryInfoJobSessionContract, IdentityContract>
    {
        public RefreshRecoveryInfoJobRunner(INorvolorClient client,
            Action<RefreshRecoveryInfoJobSessionContract> onStarted = null,
            Action<RefreshRecoveryInfoJobSessionContract> onProgress = null,
            Action<JobEventsContract> onEvents = null,
            Action<RefreshRecoveryInfoJobSessionContract> onCompleted = null) : base(client, onStarted, onProgress, onEvents, onCompleted) { }

        protected override JobSessionContract StartJob(IdentityContract startJobArgs, CancellationToken cancel)
        {
            // The token is not checked; once started, only the base run's registered cancel
            // request acts on the job.
            return Client.RunRefreshRecoveryInfoJob(new RunRefreshRecoveryInfoJobRequest{Identity = startJobArgs});
        }
    }
}
