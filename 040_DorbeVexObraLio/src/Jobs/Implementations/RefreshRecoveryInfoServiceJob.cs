/*
 * Runs a refresh of an account's recovery information through a shared RecoveryService and reports
 * the outcome as a job. The constructor obtains the service for the account and subscribes to its
 * events. StartInternal only starts the refresh. Progress and completion then arrive as Scan and
 * Refresh messages through the two Handle methods.
 */
using System;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using DorbeVex.Client.Library.Core.Recovery;
using Caliburn.Micro;

namespace DorbeVex.ObraLio.Jobs.Implementations
{
    public class RefreshRecoveryInfoJobParams : JobParams
    {
        public RefreshRecoveryInfoJobParams()
        {
        }
    }

    public class RefreshRecoveryInfoServiceJob : ServiceJob<RefreshRecoveryInfoJobSessionContract, RefreshRecoveryInfoJobParams>
        ,IHandle<RecoveryServiceProgressMessage>, IHandle<RecoveryServiceFinishedMessage>
    {
        private readonly RecoveryService _service;
        private Action<float> _onProgress;
        private Action<SessionStateContract> _onCompleted;
        private string _errorMessage;
        private bool _isRestarted;

        public RefreshRecoveryInfoServiceJob(RefreshRecoveryInfoJobParams jobParams, IEventBus eventBus)
            : base(jobParams, eventBus)
        {
            // Subscription happens in the constructor, so messages can arrive before
            // StartInternal. The handlers therefore invoke the callbacks with ?. because they stay
            // null until the job starts.
            _service = RecoveryService.Get(Params.Account, null, null);
            _service.Events.Subscribe(this);
        }

        protected override void StartInternal(Action<float> onProgress, Action<SessionStateContract> onCompleted)
        {
            _onProgress = onProgress;
            _onCompleted = onCompleted;
            _errorMessage = null;
            _isRestarted = false;

            // This returns immediately. The job finishes only when a Refresh finished message
            // reaches Handle.
            _service.StartRefreshWithoutWaiting(null);
        }

        protected override RefreshRecoveryInfoJobSessionContract GetJobSessionDetails()
        {
            var info = base.GetJobSessionDetails();
            info.ErrorMessage = _errorMessage;
            return info;
        }

        protected override void CancelInternal()
        {
            // Wait blocks the caller until the refresh has stopped.
            _service.StopRefresh().Wait();
        }

        protected override void DisposeInternal()
        {
            base.DisposeInternal();
            _service.Events.Unsubscribe(this);
        }

        public void Handle(RecoveryServiceProgressMessage message)
        {
            // Only Scan progress is forwarded. message.Count is passed through unscaled as the
            // progress value, not as a percentage.
            if (message.OperationType == RecoveryServiceProgressMessage.OperationTypes.Scan)
            {
                _onProgress?.Invoke(message.Count);
            }
        }

        public void Handle(RecoveryServiceFinishedMessage message)
        {
            // Other operation types are ignored. The error is stored first so that
            // GetJobSessionDetails can report it after completion.
            if (message.OperationType == RecoveryServiceFinishedMessage.OperationTypes.Refresh)
            {
                _errorMessage = message.Error;
                _onCompleted?.Invoke(_isRestarted
                    ? SessionStateContract.CancelledUp
                    : string.IsNullOrWhiteSpace(_errorMessage)
                        ? SessionStateContract.Completed
                        : SessionStateContract.CompletedWithErrors);                
            }
        }
    }
}
