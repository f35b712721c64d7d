/*
 * Defines a job that runs for one account, reports progress as a float while its task runs, can be
 * cancelled, and can describe its current session.
 */
using System;
using System.Threading.Tasks;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.ObraLio.Jobs
{
    public interface IServiceJob : IDisposable
    {
        string Id { get;}
        JobSessionContract GetJobSession();
        JobParams Params { get; }
        Account Account { get; }
        Task Run(Action<float> onProgress);
        void Cancel();
    }
}
