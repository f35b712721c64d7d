/*
 * Keeps backup statistics driven by only two bus events: a reported progress percent, used as is
 * instead of being computed from sizes, and backup completion.
 */
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
	public class MidaBexBackupStatistics : OnlineBackupStatistics
	{
		private int _progressPercent;

		/// <summary>
		/// Chains to the base's protected constructor, so none of the base per-file event handlers
		/// are subscribed.
		/// </summary>
		public MidaBexBackupStatistics(IEventBus eventBus) : base()
		{
			eventBus.Event<ProgressPercent>().Subscribe(ProgressPercentHandler);
			eventBus.Event<BackupCompleted>().Subscribe(BackupCompletedHandler);
		}

		private void ProgressPercentHandler(int percent)
		{
			_progressPercent = percent;
		}

		public void SetCancelled()
		{
			IsBackupCanceled = true;
		}

		public override int ProgressPercent => _progressPercent;
	}
}
