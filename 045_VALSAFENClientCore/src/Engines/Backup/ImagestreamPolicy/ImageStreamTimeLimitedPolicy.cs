/*
 * Archive policy variant in which a file falls due RetentionDays after its backup date, and whose
 * start message names the retention period.
 */
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using System;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    public class ImageStreamTimeLimitedPolicy : ImageStreamArchivePolicy
    {
        public ImageStreamTimeLimitedPolicy(IBackupSession backupSession)
            : base(backupSession)
        {
        }

        protected override DateTime? GetUTCDateWhenFileNeedsToBeDeleted(Fingerprint fp, DataUnit unit)
        {
            if (fp != null)
            {
                // Example: with RetentionDays 30, a file backed up 25 days ago is due in 5 days.
                // Files with no fingerprint are never due.
                return fp.BackupDateUtc.AddDays(RootFolderUnit.RetentionDays);
            }

            return null;
        }

        protected override void NotifyStart()
        {
            var message = string.Format(Resources.ImageStreamTimeLimitedPolicy_NotifyStart_Deleting_all_files_from__0___which_were_uploaded_more_than__1__days_ago_EventMsg,
                RootFolderUnit.Path(),
                RootFolderUnit.RetentionDays);

            BackupSession.Bus.Event<Info>()
                .Raise(message);
        }
    }
}
