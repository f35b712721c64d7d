/*
 * Runs a refresh of recovery information for the account as a job, blocking until the recovery
 * service finishes. The job subscribes to the service's events while it runs: file-count progress
 * is copied into the session and reported, and the error of a forced next-time reload is recorded.
 */
using Caliburn.Micro;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.ObraLio.SDK;

namespace DorbeVex.ObraLio.Jobs.Implementations
{
	public class RefreshRecoveryInfoJob : Job<RefreshRecoveryInfoJobSessionContract, RunRefreshRecoveryInfoJobRequest, JobEventsContract>, IHandle<RecoveryServiceProgressMessage>, IHandle<RecoveryServiceFinishedMessage>
	{
		public RefreshRecoveryInfoJob(RunRefreshRecoveryInfoJobRequest jobRequest, Account account, CallbackManager callbackManager, IEventBus eventBus) :
			base(jobRequest, account, callbackManager, eventBus)
		{
		}
		protected override void ExecuteInternal()
		{
			var recoveryService = RecoveryService.Get(Account);
			try
			{
				recoveryService.Events.Subscribe(this);
				// Cancellation stops the refresh and waits for the stop to finish inside the
				// cancellation callback.
				CancelationToken.Register(() => recoveryService.StopRefresh().Wait());
				recoveryService.StartRefresh().Wait();
			}
			finally
			{
				recoveryService.Events.Unsubscribe(this);
			}
		}

		public void Handle(RecoveryServiceProgressMessage message)
		{
			// Only GetFiles progress updates the count; other operation types are ignored.
			if (message.OperationType == RecoveryServiceProgressMessage.OperationTypes.GetFiles)
			{
				Session.RefreshedCount = message.Count;
				OnProgress();
			}
		}
		
		public void Handle(RecoveryServiceFinishedMessage message)
		{
			// Only the ReloadNextTimeForced outcome sets ErrorMessage; other finish types leave it
			// as it was.
			if (message.OperationType == RecoveryServiceFinishedMessage.OperationTypes.ReloadNextTimeForced)
			{
				Session.ErrorMessage = message.Error;
			}
		}
	}
}
