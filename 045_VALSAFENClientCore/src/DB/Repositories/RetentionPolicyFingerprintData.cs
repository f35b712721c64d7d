/*
 * Holds one file path with its nullable backup date, deletion date and three notification-sent
 * dates. Every value is set once by the constructor. Only the delete date can change afterwards,
 * through SetDeleteDate.
 */
using System;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public sealed class RetentionPolicyFingerprintData
    {
        public string Path { get; private set; }

        public DateTime? BackupDate { get; private set; }

        public DateTime? DeleteDate { get; private set; }

        public DateTime? NotificationDeletedSentOn { get; private set; }

        public DateTime? NotificationMoveToCloudSentOn { get; private set; }

        public DateTime? NotificationUnchangedSentOn { get; private set; }

        /// <summary>
        /// Each argument is stored unchanged in the property at the same position, and nulls are
        /// kept as null.
        /// </summary>
        public RetentionPolicyFingerprintData(string path, DateTime? backupDate, DateTime? deleteDate,
            DateTime? notificationDeletedSetnOn, DateTime? notificationMoveToCloudSetnOn, DateTime? notificationUnchangedSentOn)
        {
            Path = path;
            BackupDate = backupDate;
            DeleteDate = deleteDate;
            NotificationDeletedSentOn = notificationDeletedSetnOn;
            NotificationMoveToCloudSentOn = notificationMoveToCloudSetnOn;
            NotificationUnchangedSentOn = notificationUnchangedSentOn;
        }

        /// <summary>
        /// Stamps the current local time, not UTC, and replaces any delete date given at
        /// construction.
        /// </summary>
        public void SetDeleteDate()
        {
            DeleteDate = DateTime.Now;
        }
    }
}
