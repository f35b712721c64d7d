/*
 * Carries the totals of one backup run as a data contract: counts and sizes of uploaded,
 * unchanged, failed, changed, new and total files, lists of fail and warning types, a cancel flag,
 * an error text and a creation time. The contract sets a fixed XML namespace, so sender and
 * receiver must both use it for these members to bind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.EmailRelay
{
    [DataContract(Namespace = "http://www.dorbevex.com/Utilities/")]
    public class BackupStatistics
    {
        [DataMember]
        public long UploadedFilesCount { get; set; }

        [DataMember]
        public long UploadedFilesSize { get; set; }

        [DataMember]
        public long UploadedActualFilesSize { get; set; }

        [DataMember]
        public long UnchangedFilesCount { get; set; }

        [DataMember]
        public long UnchangedFilesSize { get; set; }

        [DataMember]
        public long FailedFilesCount { get; set; }

        [DataMember]
        public long FailedFilesSize { get; set; }

        /// <summary>
        /// Fails and Warnings get no initial value, so a new instance holds null for both, and a
        /// deserialized one does too when a list is absent; check before iterating.
        /// </summary>
        [DataMember]
        public List<FailTypeInfo> Fails { get; set; }

        [DataMember]
        public List<FailTypeInfo> Warnings { get; set; }

        [DataMember]
        public long ChangedFilesCount { get; set; }

        [DataMember]
        public long ChangedFilesSize { get; set; }

        [DataMember]
        public long NewFilesCount { get; set; }

        [DataMember]
        public long NewFilesSize { get; set; }

        [DataMember]
        public long TotalFilesCount { get; set; }

        [DataMember]
        public long TotalFilesSize { get; set; }

        [DataMember]
        public bool IsCanceled { get; set; }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public DateTime DateCreated { get; set; }
    }
}
