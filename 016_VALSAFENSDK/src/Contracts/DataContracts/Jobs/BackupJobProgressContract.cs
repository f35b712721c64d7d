/*
 * Backup progress counters, each a CountAndSizeContract, plus a list of per-file states. KnownType
 * lets OnlineBackupJobProgressContract be sent wherever this type is declared. The two computed
 * totals have no DataMember, so they are not sent; each side recomputes them from the serialized
 * counters.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    [KnownType(typeof(OnlineBackupJobProgressContract))]
    public class BackupJobProgressContract
    {
        [DataMember]
        public CountAndSizeContract FailedFiles { get; set; }

        [DataMember]
        public CountAndSizeContract UploadedFiles { get; set; }

        [DataMember]
        public CountAndSizeContract UnchangedFiles { get; set; }

        [DataMember]
        public CountAndSizeContract TotalFiles { get; set; }

        [DataMember]
        public CountAndSizeContract BackupSetFiles { get; set; }

        [DataMember]
        public CountAndSizeContract MofifiedFiles { get; set; }

        [DataMember]
        public FileStateContract[] FileStates { get; set; }

        /// <summary>
        /// Sums the failed, unchanged and uploaded counts, replacing any null counter with a new
        /// CountAndSizeContract; for example failed 2, unchanged 10 and uploaded 5 give 17. Total,
        /// modified and backup-set counters are not part of the sum.
        /// </summary>
        public long ProcessedCount { get { return (FailedFiles ?? new CountAndSizeContract()).Count + (UnchangedFiles ?? new CountAndSizeContract()).Count + (UploadedFiles ?? new CountAndSizeContract()).Count; } }

        /// <summary>
        /// The same sum as ProcessedCount, taken over SizeBytes for the same three counters.
        /// </summary>
        public long ProcessedSize { get { return (FailedFiles ?? new CountAndSizeContract()).SizeBytes + (UnchangedFiles ?? new CountAndSizeContract()).SizeBytes + (UploadedFiles ?? new CountAndSizeContract()).SizeBytes; } }
    }
}
