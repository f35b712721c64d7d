/*
 * Carries the figures of an account cleanup run for a report email: removed size and file count,
 * the rules used, the errors, and whether all selected devices were covered. Its contract
 * namespace differs from the one SendAccountCleanupReportResult uses.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/Utilities/")]
    public class SendAccountCleanupReportRequest
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public long TotalRemovedDataSizeBytes { get; set; }

        [DataMember]
        public long TotalRemovedFilesNumber { get; set; }

        /// <summary>
        /// The rule members are nullable, so null marks a rule that was not sent, distinct from 0.
        /// </summary>
        [DataMember]
        public int? OlderThanDays { get; set; }

        [DataMember]
        public string[] FileExtensions { get; set; }

        [DataMember]
        public int? NumberOfVesrionsToKeep { get; set; }

        [DataMember]
        public int? LeaveLastMsSqlFullBackupsCount { get; set; }

        [DataMember]
        public int? LeaveLastExchangeFullBackupsCount { get; set; }

        [DataMember]
        public string[] CleanupErrors { get; set; }

        [DataMember]
        public bool CompletedForAllSelectedDevices { get; set; }
    }
}
