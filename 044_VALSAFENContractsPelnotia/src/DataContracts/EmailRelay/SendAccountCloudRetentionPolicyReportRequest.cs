/*
 * Carries the outcome of a cloud retention policy run for a report email: the folder, the removed
 * size and file count, the affected files and the report recipients.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/Utilities/")]
    public class SendAccountCloudRetentionPolicyReportRequest
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public string Folder { get; set; }

        [DataMember]
        public long TotalRemovedDataSizeBytes { get; set; }

        [DataMember]
        public long TotalRemovedFilesNumber { get; set; }

        /// <summary>
        /// A List rather than an array; DataContractSerializer reads both as the same XML
        /// collection shape.
        /// </summary>
        [DataMember]
        public List<string> AffectedFiles { get; set; }

        [DataMember]
        public string SendEmailReportsTo { get; set; }
    }
}
