/*
 * Runs a file recovery through a RecoveryRunner and mirrors the runner's progress into the job
 * session. ExecuteInternal resolves the requested items to data units, builds the recovery context
 * and starts the runner. It then blocks the job thread until the runner's Completed event fires.
 * Progress and completion events both go through UpdateSession, which rebuilds the session's
 * progress contract and percentage. Only the progress path also pushes a callback to clients. File
 * errors and warnings published on the runner's event aggregator arrive in Handle and become
 * queued job events.
 */
using System;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.SDK.Jobs.Implementations
{
    public class RecoveryJob : Job<RecoveryJobSessionContract, RunRecoveryJobRequest, JobEventsContract>,
        IHandle<RecoveryBatchProcessorMessage>
    {
        private readonly RunRecoveryJobRequest _jobRequest;
        /// <summary>
        /// Filled by ExecuteInternal, so it stays null until the job runs.
        /// </summary>
        private DataUnit[] _dataUnitsToRecover;

        public RecoveryJob(
            RunRecoveryJobRequest jobRequest, Account account, CallbackManager callbackManager, IEventBus eventBus
        ) : base(jobRequest, account, callbackManager, eventBus)
        {
            _jobRequest = jobRequest;
        }

        protected override void ExecuteInternal()
        {
            var itemsReader = new RecoveryItemsReader();

            _dataUnitsToRecover = itemsReader.GetDataUnits(Account, _jobRequest.Items);

            // The total size given to the context is the sum of all unit sizes; for example, units
            // of 200 and 300 bytes give 500.
            var recoveryContext = new RecoveryContext
            (
                _dataUnitsToRecover, Account, _jobRequest.RestoreDestination,
                _dataUnitsToRecover.Sum(unit => unit.Size), _jobRequest.IncludePath,
                true, false,false
            );

            // ExecuteInternal waits on this event so that it does not return before the final
            // progress and error have been written. Until it returns, the base class cannot mark
            // the session completed.
            var completedAre = new AutoResetEvent(false);

            var recoveryRunner = new RecoveryRunner
            (
                recoveryContext, () =>
                {
                    return _jobRequest.PassPhrase;
                },
                item =>
                {
                    // Every resolution other than Skip maps to Override. The callback ignores the
                    // item, so one choice applies to every conflict.
                    return _jobRequest.ConflictResolution != ConflictResolutionContract.Skip ?
                        OverrideAction.Override :
                        OverrideAction.Skip;
                }
            );

            // Subscribes this job to the runner's messages, so RecoveryBatchProcessorMessage
            // instances reach Handle.
            recoveryRunner.EventAggregator.Subscribe(this);

            // If the token is already cancelled, the registration runs Cancel at once on this
            // thread, before Run is called.
            CancelationToken.Register(() => recoveryRunner.Cancel());

            EventHandler<IRecoveryProgress> onCompleted = (sender, progress) =>
            {
                // The session is updated before the wait is released, so the final state is in
                // place when ExecuteInternal returns.
                OnRecoveryRunnerOnCompleted(sender, progress);
                completedAre.Set();
            };

            try
            {
                recoveryRunner.Progress += OnRecoveryRunnerOnProgress;

                recoveryRunner.Completed += onCompleted;

                recoveryRunner.Run();

                // Returns only after onCompleted has signalled, that is, after Completed has
                // fired.
                completedAre.WaitOne();
            }
            finally
            {
                // The handlers are detached in finally, so they are removed even when Run throws.
                recoveryRunner.Progress -= OnRecoveryRunnerOnProgress;
                recoveryRunner.Completed -= onCompleted;
            }
        }

        private void OnRecoveryRunnerOnCompleted(object sender, IRecoveryProgress recoveryProgress)
        {
            // The cast relies on the sender being the runner these handlers were attached to; its
            // FinalError becomes the session error.
            var recoveryRunner = (RecoveryRunner) sender;

            UpdateSession(recoveryProgress, recoveryRunner.FinalError);
        }

        private void OnRecoveryRunnerOnProgress(object sender, IRecoveryProgress recoveryProgress)
        {
            // Passing null clears the error message on each progress update. Only the completion
            // handler leaves FinalError on the session.
            UpdateSession(recoveryProgress, null);

            OnProgress();
        }

        private void UpdateSession(IRecoveryProgress recoveryProgress, string finalError)
        {
            Guard.AgainstNull(recoveryProgress, nameof(recoveryProgress));

            Session.ErrorMessage = finalError;

            // Each call replaces the whole progress contract. When AnySafe reports no file states,
            // an empty array is stored rather than null.
            Session.Progress = new RecoveryProgressContract
            {
                Completed = new CountAndSizeContract
                {
                    Count = recoveryProgress.CompletedCount,
                    SizeBytes = recoveryProgress.CompletedSize
                },
                Failed = new CountAndSizeContract
                {
                    Count = recoveryProgress.FailedCount,
                    SizeBytes = recoveryProgress.FailedSize
                },
                InProgress = new CountAndSizeContract
                {
                    Count = recoveryProgress.InProgressCount,
                    SizeBytes = recoveryProgress.InProgressSize
                },
                Total = new CountAndSizeContract
                {
                    Count = recoveryProgress.TotalCount,
                    SizeBytes = recoveryProgress.TotalSize
                },
                FileStates = recoveryProgress.FileStates.AnySafe() ?
                    recoveryProgress.FileStates.Select
                    (
                        item => new FileStateContract
                        {
                            Name = item.Name,
                            CompletedSizeBytes = item.Progress,
                            TotalSizeBytes = item.Size,
                            Status = item.Status
                        }
                    ).ToArray() :
                    Array.Empty<FileStateContract>()
            };

            // Failed and in-progress bytes count toward the percentage along with completed ones.
            // For example, 300 completed, 100 in progress and 100 failed out of 1000 gives
            // 500/1000, which is 50.
            Session.ProgressPercentage = MakePercentage
            (
                recoveryProgress.CompletedSize + recoveryProgress.InProgressSize + recoveryProgress.FailedSize,
                recoveryProgress.TotalSize
            );
        }

        /// <summary>
        /// Returns 0 when either value is zero or negative; otherwise it rounds to the nearest
        /// integer and clamps the result to 0..100. For example, 250 of 1000 gives 25, and 1200 of
        /// 1000 gives 120, clamped to 100.
        /// </summary>
        private int MakePercentage(long currentVal, long totalVal)
        {
            if (totalVal <= 0 || currentVal <= 0)
            {
                return 0;
            }

            // Decimal division avoids integer truncation. Convert.ToInt32 rounds to the nearest
            // integer with ties going to even, so 12.5 becomes 12.
            var percentage = Convert.ToInt32(currentVal / Convert.ToDecimal(totalVal) * 100);

            if (percentage > 100)
            {
                return 100;
            }
            if (percentage < 0)
            {
                return 0;
            }

            return percentage;
        }

        /// <summary>
        /// FileError maps to File and Warning maps to Info. Any other message type leaves
        /// messageType null and is dropped.
        /// </summary>
        public void Handle(RecoveryBatchProcessorMessage message)
        {
            MessageTypeContract? messageType = null;

            switch (message.MessageType)
            {
                case RecoveryBatchProcessorMessage.MessageTypes.FileError:
                    messageType = MessageTypeContract.File;
                    break;
                case RecoveryBatchProcessorMessage.MessageTypes.Warning:
                    messageType = MessageTypeContract.Info;
                    break;
            }

            if (!messageType.HasValue)
            {
                return;
            }

            var jobEvent = new JobEventContract
            {
                EventTime = DateTime.Now,
                Message = Resources.RecoveryJob_RecoveryFileEvent.F(message.FilePath, message.Message),
                MessageType = messageType.Value
            };

            // With force set to false, the event is queued and sent through the base class's
            // throttled flush rather than at once.
            OnEvent(jobEvent, false);
        }
    }
}
