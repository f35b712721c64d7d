/*
 * Refreshes the account's recovery information through RecoveryService, blocking the job thread
 * until the refresh finishes. The job is subscribed to the service's events for the length of the
 * run, so progress and finished messages land in the two Handle methods and update the session.
 */
using Caliburn.Micro;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.Client.Core.SDK.Jobs.Implementations
{
    public class RefreshRecoveryInfoJob :
        Job<RefreshRecoveryInfoJobSessionContract, RunRefreshRecoveryInfoJobRequest, JobEventsContract>,
        IHandle<RecoveryServiceProgressMessage>,
        IHandle<RecoveryServiceFinishedMessage>
    {
        public RefreshRecoveryInfoJob
        (
            RunRefreshRecoveryInfoJobRequest jobRequest,
            Account account,
            CallbackManager callbackManager,
            IEventBus eventBus
        ) : base(jobRequest, account, callbackManager, eventBus)
        {
        }

        protected override void ExecuteInternal()
        {
            // Refreshes recovery data for the account, each server call tried up to 10 times.
            var recoveryService = RecoveryService.Get(Account, null, retryAttempts: 10);

            try
            {
                recoveryService.Events.Subscribe(this);

                // If the token is already cancelled, this runs StopRefresh at once, before
                // StartRefresh. The callback waits for StopRefresh to finish.
                CancelationToken.Register
                (
                    () =>
                    {
                        recoveryService.StopRefresh().Wait();
                    }
                );

                recoveryService.StartRefresh(null).Wait();
            }
            finally
            {
                // Unsubscribing in finally stops messages reaching this job after it ends, even
                // when StartRefresh throws.
                recoveryService.Events.Unsubscribe(this);
            }
        }

        public void Handle(RecoveryServiceProgressMessage message)
        {
            // Only GettingRecoveryData progress updates the refreshed count and sends a progress
            // callback.
            if (message.OperationType != RecoveryServiceProgressMessage.OperationTypes.GettingRecoveryData)
            {
                return;
            }

            Session.RefreshedCount = message.Count;
            OnProgress();
        }

        public void Handle(RecoveryServiceFinishedMessage message)
        {
            // Only the finish of the All operation records the error, replacing any earlier value.
            if (message.OperationType != RecoveryServiceFinishedMessage.OperationTypes.All)
            {
                return;
            }

            Session.ErrorMessage = message.Error;
        }
    }
}
