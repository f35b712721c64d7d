/*
 * Extends the online-backup statistics for bare-metal backups: the progress percentage comes from
 * bare-metal progress events on the event bus, and the type description can carry a note that
 * cloud upload was skipped.
 */
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.BareMetal;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using System;

namespace DorbeVex.ObraLio
{
    public class BaremetalBackupStatistics : OnlineBackupStatistics, IBaremetalBackupStatistics
    {
        private int _progressPercent;
        public BaremetalBackupStatistics(IEventBus eventBus, bool isCancelled = false) : base(eventBus, isCancelled)
        {
            IsProgressPercent = true;
            eventBus.Event<BaremetalBackupProgressEvent>().Subscribe(OnBaremetalBackupProgress);
        }

        private void OnBaremetalBackupProgress(BaremetalBackupProgress progress)
        {
            // Clamps progress into 0..100 (130 gives 100, -5 gives 0), announces a state change,
            // and then leaves percent mode once the progress reports completion.
            _progressPercent = Math.Max(0, Math.Min(progress.Progress, 100));
            Bus.Event<BackupStateChangedEvent>().Raise();
            IsProgressPercent = !progress.IsCompleted;
        }
        
        public override int ProgressPercent => _progressPercent;
        public long LastBackupSize { get; set; }
        public bool SkipUploadToCloud { get; set; }
        /// <summary>
        /// Appends the localized skip-upload text in parentheses to the base description when
        /// SkipUploadToCloud is set.
        /// </summary>
        public override string GetBackupTypeDescription()
        {
            if (SkipUploadToCloud)
            {
                return $"{base.GetBackupTypeDescription()} ({VALSAFEN.Client.Core.Properties.Resources.BareMetal_Backup_SkipUploadToTheCloud_ReportString})";
            }
            return base.GetBackupTypeDescription();
        }
    }
}
