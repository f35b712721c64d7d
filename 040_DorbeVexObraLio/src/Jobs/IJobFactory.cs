/*
 * Declares a factory that turns a run-job request, an account and an SDK callback manager into a
 * job.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.ObraLio.SDK;

namespace DorbeVex.ObraLio.Jobs
{
    public interface IJobFactory
    {
        IJob CreateJob(RunJobRequest jobRequest, Account account, CallbackManager callbackManager);
    }
}
