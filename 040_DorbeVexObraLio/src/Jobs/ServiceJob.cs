/*
 * Base class that owns a job's session record and turns the callback-style StartInternal into a
 * Task. Run marks the session as in progress and passes wrapped progress and completion callbacks
 * to the derived job. Those callbacks record the percentage, state and completion time in the
 * shared session and complete the task. GetJobSession combines derived details with these common
 * fields. Derived classes must report completion through the supplied callback, or the task
 * returned by Run never finishes.
 */
using System;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.ObraLio.Jobs
{
    public abstract class ServiceJob<TContract, TParams> : IServiceJob
        where TContract : JobSessionContract, new()
        where TParams : JobParams
    {
        private JobParams _params;
        private IEventBus _eventBus;

        protected abstract void StartInternal(Action<float> onProgress, Action<SessionStateContract> onCompleted);
        protected abstract void CancelInternal();

        /// <summary>
        /// The session is created with the job, which fixes the Id and CreatedUtc for the job's
        /// lifetime. This instance only stores state and is never returned to callers.
        /// </summary>
        private readonly JobSessionContract _session = new DefaultJobSessionContract
        {
            JobId = Guid.NewGuid().ToString(),
            State = SessionStateContract.Undefined,
            CreatedUtc = DateTime.UtcNow
        };

        protected ServiceJob(TParams jobParams, IEventBus eventBus)
        {
            if (jobParams == null) throw new ArgumentNullException("jobParams");
            if (eventBus == null) throw new ArgumentNullException("eventBus");

            EventBus = eventBus;
            Params = jobParams;
        }

        public string Id
        {
            get { return _session.JobId; }
        }

        public JobParams Params
        {
            get { return _params; }
            private set { _params = value; }
        }

        protected IEventBus EventBus
        {
            get { return _eventBus; }
            private set { _eventBus = value; }
        }

        
        /// <summary>
        /// Common fields are copied over the derived contract after GetJobSessionDetails, so the
        /// values from this base class take precedence.
        /// </summary>
        public JobSessionContract GetJobSession()
        {
            var info = GetJobSessionDetails();

            info.JobId = _session.JobId;
            info.AccountLogin = Params.Account.Login;
            info.CompletedUtc = _session.CompletedUtc;
            info.CreatedUtc = _session.CreatedUtc;
            info.State = _session.State;
            info.StartedUtc = _session.StartedUtc;
            info.ProgressPercentage = _session.ProgressPercentage;

            return info;
        }

        protected virtual TContract GetJobSessionDetails()
        {
            return new TContract();            
        }

        public Account Account
        {
            get { return Params.Account; }
        }

        public Task Run(Action<float> onProgress)
        {
            _session.State = SessionStateContract.InProgress;
            _session.StartedUtc = DateTime.UtcNow;
            var taskSource = new TaskCompletionSource<int>();
            // The progress wrapper records the percentage and then calls onProgress asynchronously
            // with BeginInvoke. The completion wrapper stamps CompletedUtc and the final state
            // before completing the task.
            StartInternal(percentage =>
            {
                _session.ProgressPercentage = percentage;
                onProgress.BeginInvoke(percentage, e => { }, null);
            }, state =>
            {
                _session.CompletedUtc = DateTime.UtcNow;
                _session.State = state;
                // SetResult runs on a separate task so that continuations of the returned task do
                // not run on the thread that reported completion.
                Task.Factory.StartNew(() => taskSource.SetResult(0));
            });
            return taskSource.Task;
        }

        /// <summary>
        /// Cancel does not complete the task returned by Run. That task finishes only when the
        /// derived job reports completion.
        /// </summary>
        public void Cancel()
        {
            CancelInternal();

            _session.CompletedUtc = DateTime.UtcNow;
            _session.State = SessionStateContract.CancelledUp;
        }

        public void Dispose()
        {
            DisposeInternal();
        }

        protected virtual void DisposeInternal()
        {
        }

        private sealed class DefaultJobSessionContract : JobSessionContract
        {
            public override JobTypeContract JobType
            {
                get { return JobTypeContract.Undefined; }
            }
        }
    }
}
