/*
 * Picks the job class for a run request by its runtime type and passes along the request, account,
 * callback manager and the factory's event bus. The checks run in order and the first match wins.
 * A request of any other type throws ArgumentOutOfRangeException.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.SDK.Jobs.Implementations;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.Client.Core.SDK.Jobs
{
    public class JobFactory : IJobFactory
    {
        private readonly IEventBus _eventBus;

        public JobFactory(IEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        public IJob CreateJob(RunJobRequest jobRequest, Account account, CallbackManager callbackManager)
        {
            Guard.AgainstNull(jobRequest, nameof(jobRequest));
            Guard.AgainstNull(account, nameof(account));
            // The callback manager is checked here; the job constructors check only the request,
            // event bus and account.
            Guard.AgainstNull(callbackManager, nameof(callbackManager));
                                
            if (jobRequest is RunRefreshRecoveryInfoJobRequest refreshJobRequest)
            {
                return new RefreshRecoveryInfoJob(refreshJobRequest, account, callbackManager, _eventBus);
            }

            if (jobRequest is RunRecoveryJobRequest recoveryJobRequest)
            {
                return new RecoveryJob(recoveryJobRequest, account, callbackManager, _eventBus);
            }

            if (jobRequest is ScanNtfsVolumeJobRequest scanNtfsVolumeJobRequest)
            {
                return new ScanNtfsVolumeJob(scanNtfsVolumeJobRequest, account, callbackManager, _eventBus);
            }

            throw new ArgumentOutOfRangeException(nameof(jobRequest));
        }
    }
}
