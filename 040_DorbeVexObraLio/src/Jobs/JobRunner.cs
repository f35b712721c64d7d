/*
 * Runs jobs one at a time on a single background task fed by a concurrent queue. Start launches a
 * loop that dequeues into mCurrentJob, then executes and disposes that job, and polls every 100 ms
 * while the queue is empty. QueueJob builds jobs through the factory unless a queued job reports
 * IsSameRequest, while GetJobs and CancelJob inspect the queue and the current job. Stop signals
 * the runner's token, cancels and disposes the jobs still queued, and waits for the loop to end.
 * Start has to run first, because every other method reads the token source it creates.
 */
namespace DorbeVex.ObraLio.Jobs
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using VALSAFEN.Client.Core.Secure;
    using VALSAFEN.SDK.Contracts.DataContracts;
    using VALSAFEN.SDK.Contracts.DataContracts.Enums;
    using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
    using VALSAFEN.SDK.Contracts.DataContracts.Requests;
    using VALSAFEN.SDK.Contracts.Faults;
    using Operations.Logger;
    using VALSAFEN.SharedContext.Logging;
    using VALSAFEN.SharedEverywhere.Exstensions;

    using Operations;
    using Operations.Explore;

    using DorbeVex.Client.Library.Core;
    using DorbeVex.ObraLio.SDK;

    public class JobRunner : Logged, IJobRunner
    {
        private readonly ConcurrentQueue<IJob> mQueue = new ConcurrentQueue<IJob>();
        /// <summary>
        /// Written by the loop task and read by CancelJob on other threads; CancelJob copies it
        /// into a local before testing it.
        /// </summary>
        private IJob mCurrentJob;
        private Task mTask;
        private CancellationTokenSource mCancellationTokenSource;
        private readonly CallbackManager mCallbackManager;
        private readonly IJobFactory mJobFactory;

        public JobRunner(CallbackManager callbackManager, IJobFactory jobFactory)
        {
            this.mCallbackManager = callbackManager;
            this.mJobFactory = jobFactory;
        }

        public IJob CurrentJob
        {
            get { return this.mCurrentJob; }
        }

        public void Start()
        {
            this.mCancellationTokenSource = new CancellationTokenSource();
            // Captured on the caller's thread and reassigned inside the task, so the loop runs
            // under the same current operation as Start's caller.
            var parentOperation = Operation.Current;
            this.mTask = Task.Factory.StartNew(
                () =>
                {
                    Operation.Current = parentOperation;
                    while (true)
                    {
                        if (this.mCurrentJob != null)
                        {
                            // The using disposes the job after it runs, and also when the loop
                            // breaks before running it.
                            using (this.mCurrentJob)
                            {
                                // A job dequeued just as Stop cancels is disposed without being
                                // executed, and it gets no Cancel call because Stop only walks
                                // mQueue.
                                if (this.mCancellationTokenSource.IsCancellationRequested)
                                {
                                    break;
                                }

                                using (var operation = this.Operation("Execute job " + this.mCurrentJob,
                                    0L,
                                    ReportLogModes.All,
                                    Operations.Logger.LogLevel.Trace,
                                    Log,
                                    false))
                                {
                                    try
                                    {
                                        // For jobs derived from Job, Execute catches its own
                                        // failures, so this catch logs only what escapes, such as
                                        // exceptions thrown by the completion callbacks.
                                        this.mCurrentJob.Execute();
                                    }
                                    catch (Exception ex)
                                    {
                                        operation.Error(ex, "Execution of job {job} is failed", this.mCurrentJob.Id);
                                    }
                                    finally
                                    {
                                        // Cleared before the job is disposed, so CancelJob stops
                                        // matching it.
                                        this.mCurrentJob = null;
                                    }
                                }
                            }
                        }

                        // On failure, TryDequeue sets mCurrentJob to null and the loop sleeps in
                        // 100 ms steps. When an item appears, the next pass skips the empty job
                        // branch and dequeues it.
                        if (!this.mQueue.TryDequeue(out this.mCurrentJob))
                        {
                            while (!this.mQueue.Any() && !this.mCancellationTokenSource.IsCancellationRequested)
                            {
                                Thread.Sleep(100);
                            }

                            if (this.mCancellationTokenSource.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                    }
                });
        }

        public void Stop()
        {
            // Queued jobs are cancelled and disposed but stay in mQueue. A job already executing
            // is not cancelled, and Wait blocks until its Execute returns and the loop reaches its
            // cancellation check.
            this.mCancellationTokenSource.Cancel();
            foreach (IJob job in this.mQueue)
            {
                job.Cancel();
                job.Dispose();
            }

            if (this.mTask != null)
            {
                this.mTask.Wait();
                this.mTask = null;
            }
        }

        /// <summary>
        /// Duplicates are only looked for among queued jobs. For example, a second request of the
        /// same type for the same account returns the waiting job's session and JobId, but if the
        /// first job is already running, a new job is created.
        /// </summary>
        public JobSessionContract QueueJob<T>(T jobRequest)
            where T : RunJobRequest
        {
            if (this.mCancellationTokenSource.IsCancellationRequested)
            {
                throw FaultTools.SdkIsStopped(Operation.Current);
            }

            var account = this.mCallbackManager.SdkAuthProvider.GetAccount(jobRequest.Identity);
            var queued = this.mQueue.FirstOrDefault(e => e.IsSameRequest(jobRequest, account));
            if (queued != null)
            {
                return queued.GetJobSession();
            }

            var job = this.mJobFactory.CreateJob(jobRequest, account, this.mCallbackManager);

            Enqueue(job);
            return job.GetJobSession();
        }

        public JobSessionContract[] GetJobs(ICredentialsProvider credentialsProvider = null)
        {
            if (this.mCancellationTokenSource.IsCancellationRequested)
            {
                throw FaultTools.SdkIsStopped(Operation.Current);
            }

            // A null provider returns every queued session; otherwise only jobs whose account
            // credentials equal the provider's are returned. The running job is never included.
            return this.mQueue.Where(e => credentialsProvider == null || Equals(e.Account.Credentials, credentialsProvider.Credentials))
                .Select(e => e.GetJobSession()).ToArray();
        }

        public void CancelJob(string jobId)
        {
            // After Stop this returns quietly instead of throwing, and an unknown id is ignored.
            if (this.mCancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            var currentJob = this.mCurrentJob;
            if (currentJob != null && currentJob.Id == jobId)
            {
                currentJob.Cancel();
                return;
            }

            // A cancelled queued job stays in the queue and is executed later. For jobs derived
            // from Job, that run sends JobStarted, skips ExecuteInternal and completes as
            // Cancelled.
            this.mQueue.FirstOrDefault(e => e.Id == jobId)?.Cancel();
        }

        private void Enqueue(IJob job)
        {
            if (this.mCancellationTokenSource.IsCancellationRequested)
            {
                throw FaultTools.SdkIsStopped(Operation.Current);
            }

            this.mQueue.Enqueue(job);
        }
    }
}
