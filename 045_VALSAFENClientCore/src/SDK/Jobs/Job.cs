/*
 * Provides the shared lifecycle for SDK jobs: a session contract that tracks state and timestamps,
 * cancellation, callbacks to clients and batched job events. Execute calls OnStarted, then the
 * subclass's ExecuteInternal, then OnCompleted. This moves the session from InQueue to Running and
 * finally to Completed, Failed or Canceled. Subclasses change the protected Session and call
 * OnProgress and OnEvent. Events are queued and flushed in batches through a throttler with a
 * one-second interval, with a forced flush at completion.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SharedEverywhere.Exstensions;

namespace VALSAFEN.Client.Core.SDK.Jobs
{
    public abstract class Job<TSession, TRequest, TEvents> : IJob
        where TSession : JobSessionContract, new()
        where TRequest : RunJobRequest
        where TEvents : JobEventsContract, new()
    {
        private readonly CallbackManager _callbackManager;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Events from OnEvent wait here until a flush drains all of them into one batch.
        /// </summary>
        private readonly ConcurrentQueue<JobEventContract> _jobEvents = new ConcurrentQueue<JobEventContract>();
        private readonly ExecutionThrottler _sendEventsThrottler = new ExecutionThrottler(TimeSpan.FromSeconds(1));


        protected Job
        (
            TRequest jobRequest, Account account,
            CallbackManager callbackManager, IEventBus eventBus
        )
        {
            // Each job gets a new GUID as its id and starts InQueue. The runner hands this session
            // to callers before the job executes.
            Session = new TSession
            {
                JobId = Guid.NewGuid().ToString(),
                State = SessionStateContract.InQueue,
                CreatedUtc = DateTime.UtcNow
            };

            _callbackManager = callbackManager;

            Guard.AgainstNull(jobRequest, "jobRequest");
            Guard.AgainstNull(eventBus, "eventBus");
            Guard.AgainstNull(account, "account");

            Account = account;
            EventBus = eventBus;

            Request = jobRequest;

            Session.AccountLogin = account.Login;
        }

        public string Id => Session.JobId;


        protected TRequest Request { get; }

        /// <summary>
        /// This explicit implementation exposes the typed request to IJob users as the base
        /// RunJobRequest.
        /// </summary>
        RunJobRequest IJob.Request => Request;

        protected IEventBus EventBus { get; }

        protected TSession Session { get; }

        /// <summary>
        /// Allows to retrieve current session object of job
        /// </summary>
        public virtual JobSessionContract GetJobSession()
        {
            // Returns the live session object, not a snapshot, so callers holding it see later
            // state changes.
            return Session;
        }

        public Account Account { get; }


        /// <summary>
        /// Any exception, including one from OnStarted, marks the session Failed and is not
        /// rethrown. OnCompleted still runs afterwards.
        /// </summary>
        public void Execute()
        {
            try
            {
                OnStarted();

                // If Cancel came before Execute, OnStarted still sets Running and sends
                // JobStarted. The work is then skipped, and OnCompleted turns the state back to
                // Canceled.
                if (!CancelationToken.IsCancellationRequested)
                {
                    ExecuteInternal();
                }
            }
            catch (Exception exc)
            {
                Session.ErrorMessage = exc.GetAllMessages();
                Session.State = SessionStateContract.Failed;
            }
            finally
            {
                OnCompleted();
            }
        }

        public void Cancel()
        {
            // Sets the state first, then cancels the source, which runs callbacks registered by
            // subclasses on this thread. CancelInternal runs last.
            Session.State = SessionStateContract.Canceled;
            _cts.Cancel();
            CancelInternal();
        }

        protected virtual void CancelInternal()
        {
        }

        protected CancellationToken CancelationToken => _cts.Token;

        private void OnStarted()
        {
            Session.State = SessionStateContract.Running;
            Session.StartedUtc = DateTime.UtcNow;

            JobSessionContract session = GetJobSession();

            // Started and progress callbacks are addressed by the request's Identity.
            _callbackManager.SendCallbacks(callback => callback.JobStarted(session), Request.Identity);
        }

        protected void OnProgress()
        {
            JobSessionContract session = GetJobSession();

            _callbackManager.SendCallbacks(callback => callback.JobProgress(session), Request.Identity);
        }

        protected void OnEvents(TEvents events)
        {
            _callbackManager.SendCallbacks(callback => callback.JobEvents(events), Request.Identity);
        }

        protected void OnEvent(JobEventContract jobEvent, bool force)
        {
            // A null event adds nothing and only triggers a flush of whatever is already queued.
            if (jobEvent != null)
            {
                _jobEvents.Enqueue(jobEvent);
            }

            // The force flag is passed straight to the throttler; OnCompleted passes true for the
            // final drain.
            _sendEventsThrottler.Execute(() =>
                {
                    List<JobEventContract> toSend = new List<JobEventContract>();

                    while (_jobEvents.TryDequeue(out var item))
                    {
                        toSend.Add(item);
                    }

                    if (toSend.Any())
                    {
                        var events = CreateEventsContract();

                        events.Events = toSend.ToArray();

                        OnEvents(events);
                    }
                }, force
            );
        }

        protected virtual TEvents CreateEventsContract()
        {
            // Copies the session fields at flush time. ErrorMessage is always null in the events
            // contract.
            var result = new TEvents
            {
                AccountLogin = Session.AccountLogin,
                CompletedUtc = Session.CompletedUtc,
                CreatedUtc = Session.CreatedUtc,
                ErrorMessage = null,
                JobId = Session.JobId,
                ProgressPercentage = Session.ProgressPercentage,
                StartedUtc = Session.StartedUtc,
                State = Session.State
            };

            return result;
        }

        private void OnCompleted()
        {
            // Cancellation is checked first, so it takes precedence over Failed. Otherwise the
            // state becomes Completed unless it is already Failed.
            if (CancelationToken.IsCancellationRequested)
            {
                Session.State = SessionStateContract.Canceled;
            }
            else if (Session.State != SessionStateContract.Failed)
            {
                Session.State = SessionStateContract.Completed;
            }

            Session.CompletedUtc = DateTime.UtcNow;

            JobSessionContract session = GetJobSession();

            // The forced flush runs before JobCompleted, so pending events go out ahead of the
            // completion callback.
            OnEvent(null, true);

            // Unlike the other callbacks, this one is addressed by the session's AccountLogin
            // rather than Request.Identity.
            _callbackManager.SendCallbacks(callback => callback.JobCompleted(session), session.AccountLogin);
        }

        public void Dispose()
        {
            DisposeInternal();
        }

        protected virtual void DisposeInternal()
        {
        }

        public virtual bool IsSameRequest(RunJobRequest otherRequest, Account otherAccount)
        {
            // Requires an exact type match, so a subclass of TRequest does not count. Request
            // contents are not compared, so two requests of the same type with equal credentials
            // count as the same.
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

        protected abstract void ExecuteInternal();
    }
}
