/*
 * Statistics for one category of files in anomaly detection: the current count and velocity, their
 * averages, the velocity deviation, a deviation threshold and an observation count.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VALSAFEN.Contracts.CentralManagement.Data
{
    [DataContract]
    public class AnomalyDetectionFilesDetails
    {
        [DataMember]
        public long FilesCount{ get; set; }
        [DataMember]
        public double FilesAvgCount { get; set; }
        [DataMember]
        public double Velocity { get; set; }
        [DataMember]
        public double AvgVelocity { get; set; }
        [DataMember]
        public double VelocityDeviation { get; set; }
        [DataMember]
        public int NumberOfObservations { get; set; }
        [DataMember]
        public double DeviationThreshold { get; set; }
        /// <summary>
        /// DiagramData has no initializer, so it stays null unless it is assigned or supplied in
        /// the message.
        /// </summary>
        [DataMember]
        public List<AnomalyDetectionDiagramItem> DiagramData { get; set; }
    }
}
