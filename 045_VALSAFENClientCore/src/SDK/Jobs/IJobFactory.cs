/*
 * Builds an IJob from a run request, an account and a callback manager.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.Client.Core.AccountManagement.User;


namespace VALSAFEN.Client.Core.SDK.Jobs
{
    public interface IJobFactory
    {
        IJob CreateJob(RunJobRequest jobRequest, Account account, CallbackManager callbackManager);
    }
}
