/*
 * Runs one queued unit of work and reports its lifecycle through the callback manager, keeping the
 * shared state in a session contract. Execute calls InitializeInternal, which sets the state to
 * Running and sends JobStarted. It then runs the derived class's ExecuteInternal unless
 * cancellation was already requested, and CompleteInternal always runs in the finally block to
 * settle the final state, flush queued events and send JobCompleted. An exception is stored in the
 * session's error message instead of propagating. Cancel can arrive from another thread and
 * signals the token that derived code reads through CancelationToken.
 */
namespace DorbeVex.ObraLio.Jobs
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using VALSAFEN.Client.Core.Events.EventBus;
    using VALSAFEN.Contracts.Pelnotia;
    using VALSAFEN.SDK.Contracts.DataContracts.Enums;
    using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
    using VALSAFEN.SDK.Contracts.DataContracts.Requests;
    using VALSAFEN.SDK.Contracts.DataContracts.Responses;
    using VALSAFEN.SDK.Contracts.ExecutionContracts.Events;
    using VALSAFEN.SharedEverywhere.Exstensions;

    using Operations.Explore;

    using DorbeVex.Client.Library.Core.User;
    using DorbeVex.ObraLio.SDK;

    /// <summary>
    /// TSession and TEvents need parameterless constructors because the constructor and
    /// CreateEventsContract build them with new; TRequest fixes the exact request type that
    /// IsSameRequest accepts.
    /// </summary>
    public abstract class Job<TSession, TRequest, TEvents> : IJob
        where TSession : JobSessionContract, new()
        where TRequest : RunJobRequest
        where TEvents : JobEventsContract, new()
    {
        private readonly CallbackManager mCallbackManager;

        private readonly CancellationTokenSource mCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// A concurrent queue, so OnEvent can enqueue while the throttled action drains it without
        /// a lock.
        /// </summary>
        private readonly ConcurrentQueue<JobEventContract> mEventsQueue = new ConcurrentQueue<JobEventContract>();

        /// <summary>
        /// Created with a one-second interval; OnEvent hands it the batch-sending action along with
        /// its force flag.
        /// </summary>
        private readonly ExecutionThrottler mEventsThrottler = new ExecutionThrottler(TimeSpan.FromSeconds(1.0));
        private readonly TRequest mJobRequest;
        private readonly IEventBus mEventBus;

        private readonly TSession mSession;
        private readonly Account mAccount;

        protected Job(TRequest jobRequest, Account account, CallbackManager callbackManager, IEventBus eventBus)
        {
            // Each job gets a fresh GUID as its id, which Id returns and JobRunner.CancelJob
            // matches against; the state stays Started until Execute moves it to Running.
            mSession = new TSession
            {
                JobId = Guid.NewGuid().ToString(),
                State = SessionStateContract.Started,
                CreatedUtc = DateTime.UtcNow
            };

            mCallbackManager = callbackManager;

            Guard.AgainstNull(jobRequest, nameof(jobRequest));
            Guard.AgainstNull(eventBus, nameof(eventBus));
            Guard.AgainstNull(account, nameof(account));

            this.mAccount = account;
            this.mEventBus = eventBus;
            this.mJobRequest = jobRequest;
            // The login is copied into the session so event batches carry it and CompleteInternal
            // can address JobCompleted by it.
            Session.AccountLogin = account.Login;
        }

        public string Id
        {
            get { return Session.JobId; }
        }

        protected TRequest Request
        {
            get { return this.mJobRequest; }
        }

        RunJobRequest IJob.Request
        {
            get { return Request; }
        }

        protected IEventBus EventBus
        {
            get { return this.mEventBus; }
        }

        protected TSession Session
        {
            get { return this.mSession; }
        }

        public virtual JobSessionContract GetJobSession()
        {
            return Session;
        }

        public Account Account
        {
            get { return this.mAccount; }
        }

        public void Execute()
        {
            try
            {
                InitializeInternal();

                // If Cancel arrives after JobStarted has gone out, the work is skipped, but
                // CompleteInternal still runs and reports Cancelled.
                if (!CancelationToken.IsCancellationRequested)
                {
                    ExecuteInternal();
                }
            }
            catch (Exception ex)
            {
                // A failure ends as Completed with ErrorMessage set, and CompleteInternal leaves
                // Completed alone, so Finished means no exception was thrown.
                Session.ErrorMessage = ex.GetAllMessages();
                Session.State = SessionStateContract.Completed;
            }
            finally
            {
                CompleteInternal();
            }
        }

        public void Cancel()
        {
            // The state is set before the token fires, so a session read while the job is still
            // unwinding already shows Cancelled.
            Session.State = SessionStateContract.Cancelled;
            this.mCancellationTokenSource.Cancel();
            CancelInternal();
        }

        protected virtual void CancelInternal()
        {
        }

        protected CancellationToken CancelationToken
        {
            get { return this.mCancellationTokenSource.Token; }
        }

        private void InitializeInternal()
        {
            Session.State = SessionStateContract.Running;
            Session.StartedUtc = DateTime.UtcNow;
            JobSessionContract[] jobSessionContracts = new[] { GetJobSession() };
            // JobStarted and JobProgress are addressed by the request's identity; GetJobSession is
            // virtual, so a subclass may change what is reported.
            this.mCallbackManager.SendCallbacks(e => e.JobStarted(jobSessionContracts[0]), Request.Identity);
        }
		

        /// <summary>
        /// Derived jobs call this after updating Session fields such as ProgressPercentage; it
        /// sends the session at once, without the event throttle.
        /// </summary>
        protected void OnProgress()
        {
            JobSessionContract[] jobSessionContracts = new[] { GetJobSession() };
            this.mCallbackManager.SendCallbacks(e => e.JobProgress(jobSessionContracts[0]), Request.Identity);
        }
		

        protected void OnEvents(TEvents events)
        {
            this.mCallbackManager.SendCallbacks(e => e.JobEvents(events), Request.Identity);
        }
		

        /// <summary>
        /// A null event adds nothing but still runs the throttled flush; CompleteInternal uses null
        /// with force set so that events still queued are handed over before JobCompleted.
        /// </summary>
        protected void OnEvent(JobEventContract jobEvent, bool force)
        {
            if (jobEvent != null)
            {
                this.mEventsQueue.Enqueue(jobEvent);
            }

            this.mEventsThrottler.Execute(
                () =>
                {
                    var batch = new List<JobEventContract>();

                    // Drains everything queued at this moment, so several events raised within one
                    // interval reach callbacks as a single TEvents contract; an empty drain sends
                    // nothing.
                    while (mEventsQueue.TryDequeue(out var queuedEvent))
                    {
                        batch.Add(queuedEvent);
                    }

                    if (batch.Any())
                    {
                        var events = CreateEventsContract();
                        events.Events = batch.ToArray();
                        OnEvents(events);
                    }
                },
                force);
        }

        protected virtual TEvents CreateEventsContract()
        {
            // The header is a snapshot of the session at send time; ErrorMessage is always null
            // here, even when the session holds one.
            return new TEvents
            {
                AccountLogin = Session.AccountLogin,
                CompletedUtc = Session.CompletedUtc,
                CreatedUtc = Session.CreatedUtc,
                ErrorMessage = null,
                JobId = Session.JobId,
                ProgressPercentage = Session.ProgressPercentage,
                StartedUtc = Session.StartedUtc,
                State = Session.State,
            };
        }

        protected abstract void ExecuteInternal();

        private void CompleteInternal()
        {
            // Cancellation overrides every other outcome. A job cancelled before it starts, which
            // InitializeInternal then sets back to Running, or one that throws after being
            // cancelled, still ends as Cancelled.
            if (CancelationToken.IsCancellationRequested)
            {
                Session.State = SessionStateContract.Cancelled;
            }
            else if (Session.State != SessionStateContract.Completed)
            {
                Session.State = SessionStateContract.Finished;
            }

            Session.CompletedUtc = DateTime.UtcNow;
            JobSessionContract[] jobSessionContracts = new[] { GetJobSession() };

            this.OnEvent(null, true);
            // Unlike the earlier callbacks, JobCompleted is addressed by the account login rather
            // than Request.Identity.
            this.mCallbackManager.SendCallbacks(e => e.JobCompleted(jobSessionContracts[0]), jobSessionContracts[0].AccountLogin);
        }

        public void Dispose()
        {
            DisposeInternal();
        }

        protected virtual void DisposeInternal()
        {
        }

        /// <summary>
        /// Two requests count as the same when the runtime type is exactly TRequest and the account
        /// credentials are equal; no other request field is compared. A request whose type derives
        /// from TRequest therefore returns false. QueueJob relies on this check to return an
        /// existing session instead of queueing again.
        /// </summary>
        public virtual bool IsSameRequest(RunJobRequest otherRequest, Account otherAccount)
        {
            if (otherRequest.GetType() != typeof(TRequest))
            {
                return false;
            }

            if (!Account.Credentials.Equals(otherAccount.Credentials))
            {
                return false;
            }

            return true;
        }
    }
}
