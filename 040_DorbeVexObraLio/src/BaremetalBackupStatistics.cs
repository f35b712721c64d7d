/*
 * Reports bare-metal backup progress as a percentage fed by progress events on the event bus, and
 * adds the last backup size and a skip-cloud-upload flag. The constructor subscribes a handler
 * that stores each reported progress value, raises a backup-state-changed event and leaves
 * percentage mode once an event marks completion. When cloud upload is skipped, the backup-type
 * description gets an extra suffix.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.Client.Library.Core.Jallero;

namespace DorbeVex.ObraLio
{
    public class BaremetalBackupStatistics : OnlineBackupStatistics, IBaremetalBackupStatistics
    {
        #region Fields

        private int progressPercent;
        private long lastBackupSize;
        private bool skipUploadToCloud;

        #endregion 

        #region Constructors and Destructors

        public BaremetalBackupStatistics(IEventBus eventBus, bool isCancelled = false) : base(eventBus, isCancelled)
        {
            // Progress is shown as a percentage from construction until an event reports
            // completion.
            IsProgressPercent = true;
            eventBus.Event<JalleroBackupProgressEvent>().Subscribe(e =>
            {
                // Clamps to 0–100, so a reported 130 becomes 100 and −5 becomes 0.
                progressPercent = System.Math.Max(0, System.Math.Min(e.Progress, 100));
                Bus.Event<Client.Library.Events.BackupStateChangedEvent>().Raise();
                // The mode flag is updated only after the state-changed event has been raised for
                // this progress value.
                IsProgressPercent = !e.IsCompleted;
            });
        }

        #endregion 

        #region Public Properties

        public override int ProgressPercent
        {
            get
            {
                return progressPercent;
            }
        }

        public long LastBackupSize
        {
            get
            {
                return lastBackupSize;
            }
            set
            {
                lastBackupSize = value;
            }
        }

        public bool SkipUploadToCloud
        {
            get
            {
                return skipUploadToCloud;
            }
            set
            {
                skipUploadToCloud = value;
            }
        }

        #endregion 

        #region Public Methods and Operators

        public override string GetBackupTypeDescription()
        {
            if (!SkipUploadToCloud)
            {
                return base.GetBackupTypeDescription();
            }
            // With SkipUploadToCloud set, the base description is followed by the resource text in
            // parentheses.
            return base.GetBackupTypeDescription() + " (" +
                   Common.Resources.BareMetal_Backup_SkipUploadToTheCloud_ReportString + ")";
        }
        #endregion
    }
}
