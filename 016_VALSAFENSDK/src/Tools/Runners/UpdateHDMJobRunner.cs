/*
 * Starts the update job through the shared job runner base. The base class holds the client and
 * the optional callbacks. This class fills in only the start step, which sends a request built
 * from the given identity.
 */
using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Tools.Runners
{
    public class UpdateHDMJobRunner : JobRunnerBase<RunUpdateHDMJobSessionContract, IdentityContract>
    {
        /// <summary>
        /// Each callback defaults to null and is handed unchanged to the base constructor.
        /// </summary>
        public UpdateHDMJobRunner(INorvolorClient client,
            Action<RunUpdateHDMJobSessionContract> onStarted = null,
            Action<RunUpdateHDMJobSessionContract> onProgress = null,
            Action<JobEventsContract> onEvents = null,
            Action<RunUpdateHDMJobSessionContract> onCompleted = null)
            : base(client, onStarted, onProgress, onEvents, onCompleted)
        {
        }

        protected override JobSessionContract StartJob(IdentityContract identity, CancellationToken cancel)
        {
            // Wraps the identity in a fresh request, and the client's returned session goes
            // straight back to the caller.
            return Client.RunUpdateHDMJob(new RunUpdateHDMJobRequest
                {
                    Identity = identity
                });
        }
    }
}
