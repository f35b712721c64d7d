using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy
{
    /// <summary>
    /// A file that a retention policy will remove, with the day its owner was told of it.
    /// </summary>
    public class FileRetentionPolicyInfo
    {
        public FileRetentionPolicyInfo(string fullName, int daysToDeletion, DateTime notificationSentOn, RetentionPolicyType policyType)
        {
            FullName = fullName;
            DaysToDeletion = daysToDeletion;
            NotificationSentOn = notificationSentOn;
            PolicyType = policyType;
        }

        public string FullName { get; }

        public int DaysToDeletion { get; }

        public DateTime NotificationSentOn { get; }

        public RetentionPolicyType PolicyType { get; }

        /// <summary>
        /// Orders by notification date, the earliest first when ascending.
        /// </summary>
        public static IComparer<FileRetentionPolicyInfo> GetDateComparer(bool ascending)
        {
            return ascending
                ? Comparer<FileRetentionPolicyInfo>.Create((x, y) => x.NotificationSentOn.CompareTo(y.NotificationSentOn))
                : Comparer<FileRetentionPolicyInfo>.Create((x, y) => y.NotificationSentOn.CompareTo(x.NotificationSentOn));
        }
    }
}
