/*
 * Runs an HDM update as a job by starting the update on a separate task and waiting for it, so
 * ExecuteInternal returns only when the update has finished. While the update wrapper runs, its
 * progress events are copied into the job session and published through OnProgress. The wrapper is
 * disposed when the update call returns or throws.
 */
using System.Threading.Tasks;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

using DorbeVex.Client.Library.Core.Jallero.VersionManagers;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.SDK.Jobs;

using VALSAFEN.Client.Core.Events.EventBus;

using Updater.Shared;

namespace DorbeVex.ObraLio.Jobs.Implementations
{
    public class UpdateHDMJob : Job<RunUpdateHDMJobSessionContract, RunUpdateHDMJobRequest, JobEventsContract>
    {
        #region Constructors and Destructors

        public UpdateHDMJob(RunUpdateHDMJobRequest jobRequest, Account account, CallbackManager callbackManager, IEventBus eventBus)
            : base(jobRequest, account, callbackManager, eventBus)
        {
        }

        #endregion

        #region Methods

        protected override void ExecuteInternal()
        {
            // Wait blocks the job thread, and any exception from the update is rethrown here
            // wrapped in an AggregateException.
            Task.Factory.StartNew(UpdateHDMInternal).Wait();
        }
        
        private void UpdateHDMInternal()
        {
            using (var updateChannelWrapperHDM = new UpdateChannelWrapperJalleroRMB())
            {
                updateChannelWrapperHDM.UpdateProgress += (_, e) =>
                {
                    // Copies each update's progress, stage name and indeterminate flag into the
                    // session before notifying listeners.
                    Session.ProgressPercentage = (float)e.Progress;
                    Session.CurrentStage = e.CurrentStage.ToString();
                    Session.IsProgressIndeterminate = e.IsIndeterminate;
                    OnProgress();
                };

                // Passing the job's cancellation token lets a job cancellation reach the running
                // update.
                updateChannelWrapperHDM.CheckAndStartUpdateProcess(Account.Login, Account.EntityId, null, CancelationToken);
            }
        }
        #endregion
    }
}
