/*
 * Runs SDK jobs one at a time on a single background task fed by a concurrent queue. QueueJob adds
 * a job, or returns the session of an equivalent queued one. GetJobs and CancelJob look at the
 * running job and the queue. Start must run before QueueJob, GetJobs, CancelJob and Stop, because
 * they read the cancellation source it creates. Stop cancels that source, cancels and disposes
 * queued jobs, and waits for the worker task.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.Faults;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.SDK.Jobs
{
    public class JobRunner : Logged, IJobRunner
    {
        private readonly ConcurrentQueue<IJob> _queue = new ConcurrentQueue<IJob>();
        private readonly CallbackManager _callbackManager;
        private readonly IJobFactory _jobFactory;
        /// <summary>
        /// Holds the job being run. TryDequeue also writes to it and sets it to null when the queue
        /// is empty.
        /// </summary>
        private IJob _currentJob;

        private Task _queueHandlerTask;
        private CancellationTokenSource _cancellation;

        public JobRunner(CallbackManager callbackManager, IJobFactory jobFactory)
        {
            _callbackManager = callbackManager;
            _jobFactory = jobFactory;
        }

        public IJob CurrentJob => _currentJob;

        public void Start()
        {
            _cancellation = new CancellationTokenSource();

            // Captures the caller's Operation.Current and restores it on the worker, so the worker
            // runs under the caller's operation.
            var parentOp = Operations.Operation.Current;

            _queueHandlerTask = Task.Factory.StartNew(() =>
            {
                Operations.Operation.Current = parentOp;

                while (true)
                {
                    if (_currentJob != null)
                    {
                        // The using block disposes the job after it runs. If cancellation was
                        // requested before it started, the job is disposed without running and the
                        // worker exits.
                        using (_currentJob)
                        {
                            if (_cancellation.IsCancellationRequested)
                            {
                                return;
                            }

                            using (var op = this.Operation($"Running serviceJob: {_currentJob}"))
                            {
                                try
                                {
                                    _currentJob.Execute();
                                }
                                catch (Exception exc)
                                {
                                    // Execute catches its own failures. Anything that still
                                    // escapes is logged with the job id, and the loop continues.
                                    op.Error(exc, "Error running job: {0}", _currentJob.Id);
                                }
                                finally
                                {
                                    _currentJob = null;
                                }
                            }
                        }
                    }

                    // On success the loop goes back to run the dequeued job. On failure
                    // _currentJob is left null.
                    if (_queue.TryDequeue(out _currentJob))
                    {
                        continue;
                    }

                    // Polls every 100 ms instead of blocking, so a new job or a Stop is noticed
                    // within about that interval.
                    while (!_queue.Any() && !_cancellation.IsCancellationRequested)
                    {
                        Thread.Sleep(100);
                    }

                    if (_cancellation.IsCancellationRequested)
                    {
                        break;
                    }
                }
            });
        }

        public void Stop()
        {
            _cancellation.Cancel();

            // Only queued jobs are cancelled here. A job already executing keeps running, and the
            // Wait below blocks until its Execute returns.
            foreach (var job in _queue)
            {
                job.Cancel();
                job.Dispose();
            }

            if (_queueHandlerTask != null)
            {
                _queueHandlerTask.Wait();
                _queueHandlerTask = null;
            }
        }

        public JobSessionContract QueueJob<T>(T jobRequest) where T : RunJobRequest
        {
            if (_cancellation.IsCancellationRequested)
            {
                throw FaultTools.SdkIsStopped("SDK Service is stopped. Cannot add new Job to queue.");
            }

            var account = _callbackManager.SdkAuthProvider.GetAccount(jobRequest.Identity);

            // The duplicate check looks only at queued jobs through IsSameRequest. A request
            // matching the running job is therefore queued as a new job.
            var job = _queue.FirstOrDefault(rj => rj.IsSameRequest(jobRequest, account));

            if (job != null)
            {
                return job.GetJobSession();
            }

            var serviceJob = _jobFactory.CreateJob(jobRequest, account, _callbackManager);

            QueueJob(serviceJob);

            return serviceJob.GetJobSession();
        }

        public JobSessionContract[] GetJobs(ICredentialsProvider credentialsProvider = null)
        {
            if (_cancellation.IsCancellationRequested)
            {
                throw FaultTools.SdkIsStopped("SDK Service is stopped. Cannot execute GetJobs.");
            }

            // Read once, so the null check and the list below use the same job even if the worker
            // changes the field.
            var currentJob = _currentJob;

            // The running job comes first, then queued jobs in order. A null provider returns
            // every job.
            var jobs = (currentJob == null ? _queue : new[] { currentJob }.Concat(_queue))
                .Where(kv => credentialsProvider == null || Equals(kv.Account.Credentials, credentialsProvider.Credentials))
                .Select(rj => rj.GetJobSession())
                .ToArray();

            return jobs;
        }

        public void CancelJob(string jobId)
        {
            // Cancel requests after Stop are ignored without an error.
            if (_cancellation.IsCancellationRequested)
            {
                return;
            }

            var currentJob = _currentJob;

            if (currentJob != null && currentJob.Id == jobId)
            {
                currentJob.Cancel();
                return;
            }

            var queuedJob = _queue.FirstOrDefault(item => item.Id == jobId);

            // An unknown id does nothing. A cancelled queued job stays in the queue; when
            // dequeued, Execute skips ExecuteInternal and reports Canceled.
            queuedJob?.Cancel();
        }

        private void QueueJob(IJob serviceJob)
        {
            // Repeats the stopped check so that every path that enqueues refuses once Stop has
            // been called.
            if (_cancellation.IsCancellationRequested)
            {
                throw FaultTools.SdkIsStopped("SDK Service is stopped. Cannot add new Job to queue.");
            }

            _queue.Enqueue(serviceJob);
        }
    }
}
