/*
 * Queues and runs SDK jobs between Start and Stop, lists job sessions optionally for given
 * credentials, cancels a job by id, and exposes the current job.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.Client.Core.Secure;


namespace VALSAFEN.Client.Core.SDK.Jobs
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
