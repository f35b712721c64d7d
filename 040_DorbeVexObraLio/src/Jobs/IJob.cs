using System;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.ObraLio.Jobs
{
    /// <summary>
    /// Disposable, so whoever ends up holding a job must dispose it after it runs or is canceled.
    /// </summary>
    public interface IJob : IDisposable
    {
        string Id { get; }

        JobSessionContract GetJobSession();

        RunJobRequest Request { get; }
        Account Account { get; }

        /// <summary>
        /// The contract gives no return value, so results are read afterwards through
        /// GetJobSession.
        /// </summary>
        void Execute();

        /// <summary>
        /// Cancel that job.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Indicates whether or not the new job is the same to this one.
        /// Used for preventing duplicated queue.
        /// </summary>
        /// <param name="otherRequest">The other job request - e.g. a new job request.</param>
        /// <param name="otherAccount">The other account for the other job request.</param>
        /// <returns>True if the job requests are equal; otherwise, false.</returns>
        bool IsSameRequest(RunJobRequest otherRequest, Account otherAccount);
    }
}
