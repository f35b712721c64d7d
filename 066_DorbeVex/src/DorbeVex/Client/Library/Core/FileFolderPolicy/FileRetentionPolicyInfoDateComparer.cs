using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core.FileFolderPolicy
{
    /// <summary>
    /// Comparer class for FileRetentionPolicyInfo instances
    /// </summary>
    public sealed class FileRetentionPolicyInfoDateComparer : IComparer<FileRetentionPolicyInfo>
    {
        /// <summary>
        /// Comparer for comparing compareby property.
        /// </summary>
        /// <param name="x">First Object</param>
        /// <param name="y">Second Object</param>
        public int Compare(FileRetentionPolicyInfo x, FileRetentionPolicyInfo y)
        {
            // Neither argument is checked, so a null record throws here; a list holding nulls
            // cannot be sorted with this comparer.
            return x.NotificationSentOn.CompareTo(y.NotificationSentOn);
        }
    }

    /// <summary>
    /// Comparer class for FileRetentionPolicyInfo instances
    /// </summary>
    public sealed class FileRetentionPolicyInfoDateComparerDesc : IComparer<FileRetentionPolicyInfo>
    {
        /// <summary>
        /// Comparer for comparing compareby property descending.
        /// </summary>
        /// <param name="x">First Object</param>
        /// <param name="y">Second Object</param>
        public int Compare(FileRetentionPolicyInfo x, FileRetentionPolicyInfo y)
        {
            // Arguments are swapped relative to the ascending comparer, so the most recently
            // notified record sorts first; equal dates compare as zero, and their relative order
            // after sorting is not guaranteed.
            return y.NotificationSentOn.CompareTo(x.NotificationSentOn);
        }
    }
}
