/*
 * Restores chosen backup items for an account and reports progress and a final session state.
 * StartInternal turns the job's items into data units, wraps them in a recovery context, builds a
 * RecoveryRunner and runs it. The runner's Progress and Completed events update the latest
 * progress snapshot and forward it to the callbacks supplied by the base class.
 * GetJobSessionDetails reads that snapshot and the runner's final error. DisposeInternal detaches
 * the event handlers.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Jobs.Implementations
{
    public class RecoveryJobParams : JobParams
    {
        public RecoveryJobParams()
        {
        }

        public RecoveryJobContract Job { get; set; }
    }

    public class RecoveryServiceJob : ServiceJob<RecoveryJobSessionContract, RecoveryJobParams>
    {
        private readonly RecoveryJobParams _recoveryJobParams;
        private RecoveryRunner _recoveryRunner;
        private Action<float> _onProgress;
        private Action<SessionStateContract> _onCompleted;
        private bool _isRestarted;
        private DataUnit[] _dataUnits;
        private IRecoveryProgress _recoveryProgress;

        public RecoveryServiceJob(RecoveryJobParams jobParams, IEventBus eventBus)
            : base(jobParams, eventBus)
        {
            _recoveryJobParams = jobParams;
        }

        protected override void StartInternal(Action<float> onProgress, Action<SessionStateContract> onCompleted)
        {
            // The data units are kept in a field, and their summed Size becomes the total size
            // given to the recovery context.
            _dataUnits = new RecoveryItemsReader().GetDataUnits(_recoveryJobParams.Account, _recoveryJobParams.Job.Items);

            var recoveryContext = new RecoveryContext(
                _dataUnits,
                _recoveryJobParams.Account,
                _recoveryJobParams.Job.RestoreDestination,
                _dataUnits.Sum(u => u.Size),
                _recoveryJobParams.Job.IncludePath,
                true,
                false);


            // The passphrase lambda reads Job.PassPhrase only when the runner asks for it. The
            // conflict lambda ignores its error argument and depends only on the job's
            // ConflictResolution setting.
            _recoveryRunner = new RecoveryRunner(
                recoveryContext,
                () => _recoveryJobParams.Job.PassPhrase,
                error =>
                {
                    // OverwriteData maps to OverrideAll, so every conflict is overwritten. Any
                    // other setting gives Undefined.
                    return _recoveryJobParams.Job.ConflictResolution == ConflictResolutionContract.OverwriteData
                        ? OverrideAction.OverrideAll
                        : OverrideAction.Undefined;
                });

            // Handlers are attached before Run so that no event raised during the run is missed.
            // DisposeInternal removes these same two handlers.
            _recoveryRunner.Progress += OnProgress;
            _recoveryRunner.Completed += OnCompleted;

            // Both callbacks must be stored before Run, because OnProgress and OnCompleted call
            // them without a null check.
            _onProgress = onProgress;
            _onCompleted = onCompleted;

            _isRestarted = false;

            _recoveryRunner.Run();
        }

        private void OnCompleted(object sender, IRecoveryProgress progress)
        {
            _recoveryProgress = progress;

            // CancelledUp wins when _isRestarted is set. Otherwise a blank or whitespace
            // FinalError means Completed, and anything else means CompletedWithErrors.
            _onCompleted(_isRestarted
                ? SessionStateContract.CancelledUp
                : string.IsNullOrWhiteSpace(_recoveryRunner.FinalError)
                    ? SessionStateContract.Completed
                    : SessionStateContract.CompletedWithErrors);
        }

        private void OnProgress(object sender, IRecoveryProgress progress)
        {
            _recoveryProgress = progress;
            _onProgress(CalculatePercentage());
        }

        private float CalculatePercentage()
        {
            // In-progress and failed bytes count as processed, so the percentage measures how much
            // has been handled, not only how much succeeded. For example, 300 completed, 100 in
            // progress and 100 failed out of 1000 gives 500/1000, which is 50.
            return _recoveryProgress == null
                ? 0
                : GetPercentage(_recoveryProgress.CompletedSize + _recoveryProgress.InProgressSize + _recoveryProgress.FailedSize,
                    _recoveryProgress.TotalSize);
        }

        /// <summary>
        /// Calculates the percentage.
        /// </summary>
        private int GetPercentage(long done, long full)
        {
            // A zero or negative total or done value yields 0, which also avoids dividing by zero.
            if (full <= 0 || done <= 0)
            {
                return 0;
            }

            // The division is done in decimal, and Convert.ToInt32 rounds to the nearest integer
            // with ties going to even. For example, 1 of 8 gives 12.5, which becomes 12, and 3 of
            // 8 gives 37.5, which becomes 38.
            var progress = Convert.ToInt32((decimal)done / full * 100);

            // When done exceeds the total, the result is capped at 100.
            if (progress > 100)
            {
                return 100;
            }

            if (progress >= 0)
            {
                return progress;
            }

            return 0;
        }

        protected override RecoveryJobSessionContract GetJobSessionDetails()
        {
            var info = base.GetJobSessionDetails();
            // Before StartInternal runs there is no runner, so a session read that early reports a
            // null error.
            info.ErrorMessage = _recoveryRunner == null ? null : _recoveryRunner.FinalError;
            // RecoveryProgress stays null until the runner has raised its first Progress or
            // Completed event.
            info.RecoveryProgress = _recoveryProgress == null
                ? null
                : new VALSAFEN.SDK.Contracts.DataContracts.Recovery.RecoveryProgressContract
                {
                    CompletedCount = _recoveryProgress.CompletedCount,
                    CompletedSize = _recoveryProgress.CompletedSize,
                    FailedCount = _recoveryProgress.FailedCount,
                    FailedSize = _recoveryProgress.FailedSize,
                    InProgressCount = _recoveryProgress.InProgressCount,
                    InProgressSize = _recoveryProgress.InProgressSize,
                    TotalCount = _recoveryProgress.TotalCount,
                    TotalSize = _recoveryProgress.TotalSize
                };
            return info;
        }

        protected override void CancelInternal()
        {
            // The base Cancel records CancelledUp only after this call returns.
            _recoveryRunner.Cancel();
        }

        protected override void DisposeInternal()
        {
            base.DisposeInternal();

            // Detaching the handlers stops the runner from calling back into a disposed job.
            _recoveryRunner.Progress -= OnProgress;
            _recoveryRunner.Completed -= OnCompleted;
        }
    }
}
