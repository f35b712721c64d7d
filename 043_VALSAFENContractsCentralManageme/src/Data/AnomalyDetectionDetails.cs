/*
 * Serializable anomaly-detection result for one backup, holding the observation count and total
 * observation time.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data
{
    [DataContract]
    public class AnomalyDetectionDetails
    {
        [DataMember]
        public string BackupId { get; set; }
        [DataMember]
        public int NumberOfObservations { get; set; }
        [DataMember]
        public double TotalObservationTime { get; set; }
        /// <summary>
        /// Modified and new files each get their own AnomalyDetectionFilesDetails of the same
        /// shape.
        /// </summary>
        [DataMember]
        public AnomalyDetectionFilesDetails ModifiedFilesDetails { get; set; }
        [DataMember]
        public AnomalyDetectionFilesDetails NewFilesDetails { get; set; }
    }
}
