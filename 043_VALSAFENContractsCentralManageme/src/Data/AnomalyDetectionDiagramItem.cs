/*
 * One point of an anomaly-detection chart: a file count and a value, stamped with the client-side
 * date.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data
{
    [DataContract]
    public class AnomalyDetectionDiagramItem
    {
        [DataMember]
        public long FilesCount { get; set; }
        [DataMember]
        public DateTime ClientDate { get; set; }
        [DataMember]
        public double Value { get; set; }
    }
}
