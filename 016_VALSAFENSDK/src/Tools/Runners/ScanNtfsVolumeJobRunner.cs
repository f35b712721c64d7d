/*
 * Runs an NTFS volume scan job; callers build the scan request themselves and pass it to the base
 * run, and StartJob forwards it unchanged.
 */
using System;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Tools.Runners
{
    public class ScanNtfsVolumeJobRunner : JobRunnerBase<ScanNtfsVolumeJobSessionContract, ScanNtfsVolumeJobRequest>
    {
        /// <summary>
        /// onEvents is typed on the base session contract and is accepted as the base's events
        /// handler through delegate contravariance.
        /// </summary>
        public ScanNtfsVolumeJobRunner(
            INorvolorClient client,
            Action<ScanNtfsVolumeJobSessionContract> onStarted = null,
            Action<ScanNtfsVolumeJobSessionContract> onProgress = null,
            Action<JobSessionContract> onEvents = null,
            Action<ScanNtfsVolumeJobSessionContract> onCompleted = null) : base(client, onStarted, onProgress, onEvents, onCompleted) { }

        protected override JobSessionContract StartJob(ScanNtfsVolumeJobRequest startJobArgs, CancellationToken cancel)
        {
            // The token is not checked here; cancellation acts only through the base run's
            // registered cancel request.
            return Client.ScanNtfsVolume(startJobArgs);
        }
    }
}
