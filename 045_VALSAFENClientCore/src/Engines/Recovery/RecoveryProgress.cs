/*
 * A mutable snapshot of a recovery's sizes, counts, throughput and per-file states. The batch
 * manager returns it as the run's final progress, or it is built as a failed placeholder.
 */
using System;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryProgress : IRecoveryProgress
	{
		public long TotalSize { get; set; }

		public long CompletedSize { get; set; }

		public long InProgressSize { get; set; }

		public int TotalCount { get; set; }

		public int InProgressCount { get; set; }

		public int CompletedCount { get; set; }

		public long FailedSize { get; set; }

		public int FailedCount { get; set; }

		public int ProcessorsInProgress { get; set; }

		public int ProcessorsInWaiting { get; set; }

		public int ThreadLimit { get; set; }

		public TimeSpan RecoveryTime { get; set; }

		public int TotalKBPs
		{
			get
			{
				// Counts in-progress bytes as well as completed ones. For example, 10485760 bytes
				// over a 5-second RecoveryTime gives 10485760 / 1024 / 5 = 2048 KB/s.
				return (int)((CompletedSize + InProgressSize) / 1024.0 / RecoveryTime.TotalSeconds);
			}
		}

		public int CurrentKBPs { get; set; }

		public int CpuUsage { get; set; }

		public string RecoveryId { get; set; }

		public bool IsFailed { get; set; }

		public FileState[] FileStates { get; set; }
	}
}
