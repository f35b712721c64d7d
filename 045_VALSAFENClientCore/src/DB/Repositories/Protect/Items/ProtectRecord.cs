using System;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// One row of ProtectedFiles as the reader returns it.
    /// </summary>
    public class ProtectRecord : ProtectRecordBase, IProtectRecord
    {
        public ProtectRecord(string path, DateTime modifyDateUtc, string hash, long fileSize, DateTime backupDateUtc,
            DateTime? deleteDate, DateTime? notificationDeletedSentOn, DateTime? notificationMoveToCloudSentOn,
            DateTime? notificationUnchangedSentOn)
            : base(modifyDateUtc, hash, fileSize)
        {
            Path = path;
            BackupDateUtc = backupDateUtc;
            DeleteDate = deleteDate;
            NotificationDeletedSentOn = notificationDeletedSentOn;
            NotificationMoveToCloudSentOn = notificationMoveToCloudSentOn;
            NotificationUnchangedSentOn = notificationUnchangedSentOn;
        }

        public override string Path { get; }

        public override DateTime BackupDateUtc { get; }

        public long CompressedFileSize { get; set; }

        public DateTime? DeleteDate { get; set; }

        public DateTime? NotificationDeletedSentOn { get; set; }

        public DateTime? NotificationMoveToCloudSentOn { get; set; }

        public DateTime? NotificationUnchangedSentOn { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()}, Path: {Path}, BackupDateUtc: {BackupDateUtc}, DeleteDate: {DeleteDate}";
        }
    }
}
