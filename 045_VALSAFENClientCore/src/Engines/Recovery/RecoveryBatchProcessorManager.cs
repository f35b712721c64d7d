/*
 * Tracks and reports progress for a recovery run spread over two batch-processor queues, one for
 * local backup and one for the cloud. Each incoming data unit goes to the first queue that accepts
 * it. When a batch finishes, the callback handed to each queue folds that batch's totals into
 * running counters, so the summed figures combine finished batches with the queues' live ones. A
 * one-shot timer re-arms itself after every report, giving about one report per second plus one
 * per completed batch. Each report is published on the UI thread, and every counter update and
 * report runs under one shared lock object.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using Operations;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Utils;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryBatchProcessorManager : IDisposable
	{
		#region [ DISPOSABLE ]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the progress timer is released here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_notifyTimer?.Dispose();
			}
		}
		#endregion

		public IRecoverySession RecoverySession { get; }
		private IRecoveryContext RecoveryContext => RecoverySession.RecoveryContext;

		private readonly IBatchProcessorsQueue _cloudBatchProcessorsQueue;

		/// <summary>
		/// Adds the figures from batches already folded in by OnBatchCompleted to whatever the
		/// queues report right now.
		/// </summary>
		public long CompletedSize => _notInProgressCompletedSize + _queues.Sum(item => item.CompletedSize);

		/// <summary>
		/// Takes the larger of the locally summed total and the context's total, so a total known
		/// up front is not undercut while batches are still arriving; e.g. summed 500 against a
		/// context total of 800 gives 800.
		/// </summary>
		public long TotalSize => Math.Max(_handledTotalSize + _queues.Sum(it => it.TotalSize), RecoveryContext.TotalSize);

		public int TotalCount => Math.Max(_handledTotalCount + _queues.Sum(it => it.TotalCount), RecoveryContext.TotalCount);

		public long InProgressSize => _queues.Sum(it => it.InProgressSize);

		public int CompletedCount => _notInProgressCompletedCount + _queues.Sum(item => item.CompletedCount);

		public long FailedSize => _notInProgressFailedSize + _queues.Sum(item => item.FailedSize);

		public int FailedCount => _notInProgressFailedCount + _queues.Sum(item => item.FailedCount);

		public int ProcessorsInProgress => _cloudBatchProcessorsQueue.ProcessorsInProgress;

		public int ProcessorsInWaiting => _cloudBatchProcessorsQueue.ProcessorsInWaiting;

		public int ThreadLimit => _cloudBatchProcessorsQueue.ThreadLimit;

		public TimeSpan RecoveryTime => _workingSw.Elapsed;

		public int TotalKBPs { get; private set; }
		public int CurrentKBPs { get; private set; }

		public int CpuUsage => ProcessorUsage.CpuUsageForCurrentProcess;

		public string RecoveryId => RecoveryContext.RecoveryId;

		public bool IsFailed => FailedCount > 0;

		public int InProgressCount => _queues.Sum(item => item.InProgressCount);

		public FileState[] GetFileStates()
		{
			return _queues.SelectMany(item => item.GetFileStates()).ToArray();
		}

		#region [ CHANGEABLE ]

		private readonly FlashSpeedCalculator _flashSpeedCalculator = new FlashSpeedCalculator(TimeSpan.FromSeconds(30));
		private readonly object _syncObj = new object();
		private readonly Stopwatch _workingSw = new Stopwatch();

		public RecoveryBatchProcessorManager(IRecoverySession recoverySession)
		{
			RecoverySession = recoverySession.AgainstNull(nameof(recoverySession));

			_queues = new IBatchProcessorsQueue[]
			{
				new RecoveryBatchProcessorQueueLocalBackup(recoverySession, OnBatchCompleted),
				new RecoveryBatchProcessorQueueCloud(recoverySession, OnBatchCompleted),
			};

			// The cloud queue is element 1 of the array above, and the processor counts and thread
			// limit in progress reports come from it alone.
			_cloudBatchProcessorsQueue = _queues[1];

			_workingSw.Start();
			// A due time of 1000 ms with an infinite period fires once; NotifyAboutProgress
			// re-arms it after each report, so timer ticks do not overlap.
			_notifyTimer = new Timer(NotifyAboutProgress, null, 1000, Timeout.Infinite);
			// The throttler is given the same lock object that guards counter updates and progress
			// reporting.
			_notifyToLogThrottler = new ExecutionThrottler(TimeSpan.FromSeconds(30d), _syncObj);
		}

		public void PutFileToNextWaitingBatchProcessor(DataUnit dataUnit)
		{
			// Queues are tried in array order and the search stops at the first TryEnqueue that
			// returns true. A unit both queues would take therefore goes to the local-backup queue
			// and is never offered to the cloud one.
			var some = _queues.FirstOrDefault(item => item.TryEnqueue(dataUnit));
			if (some == null)
			{
				throw new VALSAFENException($@"There is no queues for {dataUnit} type support.");
			}
		}

		/// <summary>
		/// Moves a finished batch's totals into the handled and not-in-progress fields. Holding the
		/// lock keeps GetProgress, which takes the same lock, from seeing only part of the
		/// additions.
		/// </summary>
		private void OnBatchCompleted(IRecoveryBatchProcessor recoveryBatchProcessor)
		{
			lock (_syncObj)
			{
				Interlocked.Add(ref _handledTotalSize, recoveryBatchProcessor.TotalSize);
				Interlocked.Add(ref _handledTotalCount, recoveryBatchProcessor.TotalCount);

				Interlocked.Add(ref _notInProgressCompletedSize, recoveryBatchProcessor.CompletedSize);
				Interlocked.Add(ref _notInProgressCompletedCount, recoveryBatchProcessor.CompletedCount);

				Interlocked.Add(ref _notInProgressFailedSize, recoveryBatchProcessor.FailedSize);
				Interlocked.Add(ref _notInProgressFailedCount, recoveryBatchProcessor.FailedCount);

				NotifyAboutProgress();
			}
		}

		private readonly ExecutionThrottler _notifyToLogThrottler;

		private int _notInProgressCompletedCount;

		private long _notInProgressCompletedSize;

		private int _notInProgressFailedCount;

		private long _notInProgressFailedSize;

		private readonly IBatchProcessorsQueue[] _queues;

		private long _handledTotalSize;
		private int _handledTotalCount;

		private readonly Timer _notifyTimer;

		public void RunAllWaiting()
		{
			foreach (var queue in _queues)
			{
				queue.RunAllWaiting();
			}
		}

		public void WaitAll()
		{
			foreach (var queue in _queues)
			{
				queue.WaitAll();
			}
		}

		public void PauseAll()
		{
			foreach (var batchProcessorsQueue in _queues)
			{
				batchProcessorsQueue.PauseAll();
			}
		}

		public void ResumeAll()
		{
			foreach (var batchProcessorsQueue in _queues)
			{
				batchProcessorsQueue.ResumeAll();
			}
		}

		public RecoveryProgress GetProgress()
		{
			lock (_syncObj)
			{
				// When every item is either completed or failed, completed size is reported as
				// TotalSize minus FailedSize rather than the summed value; e.g. a 3.8 GB total
				// with nothing failed shows 3.8 GB done.
				return new RecoveryProgress()
				{
					TotalSize = TotalSize,

					//(#18.4 KB / 3.8 GB) - completed & fixed
					CompletedSize = (CompletedCount + FailedCount) == TotalCount ? (TotalSize - FailedSize) : CompletedSize,

					InProgressSize = InProgressSize,
					CompletedCount = CompletedCount,
					InProgressCount = InProgressCount,
					TotalCount = TotalCount,
					FailedSize = FailedSize,
					FailedCount = FailedCount,

					ProcessorsInProgress = _cloudBatchProcessorsQueue.ProcessorsInProgress,
					ProcessorsInWaiting = _cloudBatchProcessorsQueue.ProcessorsInWaiting,
					RecoveryTime = _workingSw.Elapsed,
					CpuUsage = ProcessorUsage.CpuUsageForCurrentProcess,
					ThreadLimit = ThreadLimit,
					FileStates = GetFileStates(),
					RecoveryId = RecoveryContext.RecoveryId,
				};
			}
		}

		private void NotifyAboutProgress(object obj = null)
		{
			lock (_syncObj)
			{
				var progress = GetProgress();
				// The speed sample includes in-progress bytes and items, so the rate keeps moving
				// while large files are still transferring; the calculator was built with a
				// 30-second window.
				_flashSpeedCalculator.Notify(progress.CompletedSize + InProgressSize,progress.CompletedCount + InProgressCount);
				
				progress.CurrentKBPs = (int)_flashSpeedCalculator.BytesPerSecond;

				TotalKBPs = progress.TotalKBPs;
				CurrentKBPs = progress.CurrentKBPs;

				// Subscribers receive the same progress object whose CurrentKBPs was just set.
				RecoveryContext.EventAggregator.PublishOnUIThread(progress);

				_notifyToLogThrottler.Execute(() =>
				{
					SysLog.Info("PROCESSOR USAGE: {0}; MAX: {1}; WORKING PROCESSORS: {2}; WAITING PROCESSORS: {3}; TotalKBPs: {4}; CurrentKBPs: {5}",
						progress.CpuUsage, ProcessorUsage.MaximumCpuUsageForCurrentProcess, _cloudBatchProcessorsQueue.ProcessorsInProgress,
						_cloudBatchProcessorsQueue.ProcessorsInWaiting, progress.TotalKBPs, progress.CurrentKBPs);
				}, false);

				try
				{
					// Re-arms the timer for one more tick. ObjectDisposedException is ignored
					// because Dispose may release the timer while a report is still running.
					_notifyTimer.Change(1000, Timeout.Infinite);
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		#endregion
	}
}
