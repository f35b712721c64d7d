/*
 * Disposable SDK job built from a run request for an account, identified by Id. Execute runs it
 * and Cancel stops it. GetJobSession reports its session, and IsSameRequest compares it with
 * another request and account.
 */
using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.Client.Core.AccountManagement.User;


namespace VALSAFEN.Client.Core.SDK.Jobs
{
    public interface IJob : IDisposable
    {
        string Id { get; }
        JobSessionContract GetJobSession();
        RunJobRequest Request { get; }
        Account Account { get; }
        void Execute();
        void Cancel();
        bool IsSameRequest(RunJobRequest otherRequest, Account otherAccount);
    }
}
