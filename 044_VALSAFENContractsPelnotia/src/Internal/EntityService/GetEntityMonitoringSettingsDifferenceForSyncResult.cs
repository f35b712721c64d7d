/*
 * Returns monitoring settings sync actions and a nullable EntityIDEnd, under the same custom XML
 * namespace as the entity sync result.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract(Namespace="dorbevex.com")]
    public class GetEntityMonitoringSettingsDifferenceForSyncResult
    {
        [DataMember]
        public List<EntityMonitoringSettingsRowSyncAction> EntityRowSyncActions { get; set; }

        [DataMember]
        public int? EntityIDEnd { get; set; }
    }
}
