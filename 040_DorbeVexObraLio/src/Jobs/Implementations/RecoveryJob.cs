/*
 * Runs a recovery of the requested items as a job and mirrors the runner's progress, final error
 * and per-file events into the job session. ExecuteInternal starts a RecoveryRunner and blocks on
 * an AutoResetEvent until the runner reports completion; progress and completion handlers convert
 * the runner's counters into contracts. Per-file messages from the runner's event aggregator
 * arrive through Handle and become job events.
 */
using System;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Caliburn.Micro;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.SDK;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Jobs.Implementations
{
	public class RecoveryJob : Job<RecoveryJobSessionContract, RunRecoveryJobRequest, JobEventsContract>, IHandle<RecoveryBatchProcessorMessage>
	{
		private readonly RunRecoveryJobRequest _request;
		private VALSAFEN.Client.Core.Domain.DataUnit[] _dataUnits;

		public RecoveryJob(RunRecoveryJobRequest jobRequest, Account account, CallbackManager callbackManager, IEventBus eventBus) :
			base(jobRequest, account, callbackManager, eventBus)
		{
			_request = jobRequest;
		}

		protected override void ExecuteInternal()
		{
			// The total size passed to the context is the sum of all data unit sizes read from the
			// request.
			_dataUnits = (new RecoveryItemsReader()).GetDataUnits(Account, _request.Items);

			var context = new RecoveryContext(_dataUnits, Account, _request.RestoreDestination, _dataUnits.Sum(_ => _.Size), includePath:_request.IncludePath);

			using (var autoEvent = new AutoResetEvent(false))
			{

				// The conflict callback ignores the path, so one policy applies to every file:
				// Restore means overwrite, anything else means skip.
				var runner = new RecoveryRunner(context, 
					() => _request.PassPhrase,
					(string path) => _request.ConflictResolution == ConflictResolutionContract.Restore ? OverrideAction.Overwrite : OverrideAction.Skip);

				runner.EventAggregator.Subscribe(this);
				// Job cancellation is forwarded to the runner, which is expected to end with a
				// Completed event that releases the wait below.
				CancelationToken.Register(() => runner.Cancel());
				EventHandler<IRecoveryProgress> onCompleted = (sender, progress) =>
				{
					OnRecoveryFinished(sender, progress);
					autoEvent.Set();
				};
				try
				{
					runner.Progress += OnRecoveryProgress;
					runner.Completed += onCompleted;
					runner.Run();
					// Blocks the job thread until onCompleted sets the event.
					autoEvent.WaitOne();
				}
				finally
				{
					// Handlers are detached in finally so a runner that keeps raising events
					// cannot reach this job after it returns.
					runner.Progress -= OnRecoveryProgress;
					runner.Completed -= onCompleted;
				}
			}
		}

		/// <summary>
		/// The final update carries the runner's FinalError; unlike regular progress it does not
		/// call OnProgress.
		/// </summary>
		private void OnRecoveryFinished(object sender, IRecoveryProgress progress)
		{
			var runner = (RecoveryRunner) sender;
			OnRecoveryProgress(progress, runner.FinalError);
		}

		/// <summary>
		/// Each intermediate update passes a null error, so ErrorMessage is cleared until
		/// completion.
		/// </summary>
		private void OnRecoveryProgress(object sender, IRecoveryProgress progress)
		{
			OnRecoveryProgress(progress, null);
			OnProgress();
		}

		private void OnRecoveryProgress(IRecoveryProgress progress, string error)
		{
			Guard.AgainstNull(progress, nameof(progress));

			Session.ErrorMessage = error;

			Session.Progress = new RecoveryProgressContract
			{
				Completed = new CountAndSizeContract {Count = progress.CompletedCount, SizeBytes = progress.CompletedSize},
				Failed = new CountAndSizeContract {Count=progress.FailedCount, SizeBytes = progress.FailedSize},
				InProgress = new CountAndSizeContract {Count=progress.InProgressCount, SizeBytes = progress.InProgressSize},
				Total = new CountAndSizeContract {Count=progress.TotalCount, SizeBytes = progress.TotalSize},
				FileStates = progress.FileStates.AnySafe() 
					? progress.FileStates.Select(_ => new FileStateContract
					{
						Name = _.Name, 
						CompletedSizeBytes = _.Progress,
						TotalSizeBytes = _.Size, 
						Status = _.Status
					}).ToArray()
					: new FileStateContract[0]
			};

			// Failed and in-progress bytes count toward the percentage along with completed ones:
			// 30 completed, 20 in progress and 10 failed out of 120 give 60/120, so 50%.
			Session.ProgressPercentage = CalculateProgress(progress.CompletedSize + progress.InProgressSize + progress.FailedSize, progress.TotalSize);
		}

		/// <summary>
		/// Returns 0 for a non-positive total or completed value and caps the result at 100.
		/// </summary>
		private int CalculateProgress(long completed, long total)
		{
			if (total <= 0 || completed <= 0)
				return 0;

			// Decimal division keeps the fraction before rounding: 1 of 8 bytes gives 12.5, which
			// Convert.ToInt32 rounds to the even 12.
			var perc = Convert.ToInt32((decimal) completed / total * 100);

			if (perc > 100)
				return 100;

			if (perc < 0)
				return 0;

			return perc;
		}

		/// <summary>
		/// Only data errors (as warnings) and successful file recoveries (as information) become
		/// job events; every other message type is dropped.
		/// </summary>
		public void Handle(RecoveryBatchProcessorMessage message)
		{
			MessageTypeContract? messageType = null;
			switch (message.MessageType)
			{
				case RecoveryBatchProcessorMessage.MessageTypes.DataErrorDetected:
					messageType = MessageTypeContract.Warning;
					break;
				case RecoveryBatchProcessorMessage.MessageTypes.FileRecoverySucceeded:
					messageType = MessageTypeContract.Information;
					break;
			}

			if (messageType != null)
			{
				var jobEventContract = new JobEventContract
				{
					EventTime = DateTime.Now,
					Message = string.Format(Resources.RecoveryJob_RecoveryFileEvent, message.FilePath, message.Message),
					MessageType = messageType.Value
				};

				OnEvent(jobEventContract);
			}
		}
	}
}
