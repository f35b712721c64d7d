/*
 * Declares a runner that is started and stopped, queues typed run-job requests and returns their
 * session contracts, lists jobs, cancels jobs by id and exposes the current job.
 */
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace DorbeVex.ObraLio.Jobs
{
    public interface IJobRunner
    {
        void Start();

        void Stop();

        JobSessionContract[] GetJobs(ICredentialsProvider credentialsProvider = null);

        void CancelJob(string jobId);

        JobSessionContract QueueJob<T>(T jobRequest) where T : RunJobRequest;

        IJob CurrentJob { get; }
    }
}
