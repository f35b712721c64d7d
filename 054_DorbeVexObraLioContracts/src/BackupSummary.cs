/*
 * Final totals of one backup session, passed to the monitor through
 * IAgentMonitor.SetBackupSummary. Each file category is a CountSize pair rather than the separate
 * count and size fields that BackupStateCounters uses.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class BackupSummary
    {
        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public BackupType BackupType { get; set; }

        [DataMember]
        public string BackupTypeDescription { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public CountSize FilesTotal { get; set; }

        [DataMember]
        public CountSize FilesUnchanged { get; set; }

        [DataMember]
        public CountSize FilesModified { get; set; }

        [DataMember]
        public CountSize FilesProtected { get; set; }

        [DataMember]
        public CountSize FilesFailed { get; set; }

        [DataMember]
        public int ProgressPercent { get; set; }

        [DataMember]
        public bool IsProgressPercent { get; set; }
    }

    /// <summary>
    /// CountSize is a struct, so a category that was never set reads as Count 0 and Size 0, not
    /// null.
    /// </summary>
    [DataContract]
    public struct CountSize
    {
        [DataMember]
        public long Count { get; set; }

        [DataMember]
        public long Size { get; set; }
    }
}
