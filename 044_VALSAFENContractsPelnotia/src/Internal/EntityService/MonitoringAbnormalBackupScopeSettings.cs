/*
 * Holds one entity's thresholds for abnormal modified and new file counts, along with the entity
 * they are inherited from. A null threshold means no value is set for that check.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class MonitoringAbnormalBackupScopeSettings
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public int InheritedFromEntityId { get; set; }

        [DataMember]
        public int? ModifiedFilesDeviationThreshold { get; set; }

        [DataMember]
        public int? NewFilesDeviationThreshold { get; set; }
    }
}
