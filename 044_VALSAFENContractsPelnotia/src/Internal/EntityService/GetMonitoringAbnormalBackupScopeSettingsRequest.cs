/*
 * Lists the entity ids whose abnormal backup scope thresholds are wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetMonitoringAbnormalBackupScopeSettingsRequest
    {
        [DataMember]
        public List<int> ForEntityIds { get; set; }
    }
}
