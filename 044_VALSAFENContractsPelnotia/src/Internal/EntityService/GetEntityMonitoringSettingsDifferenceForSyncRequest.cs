/*
 * Uses the same paging shape as the entity sync request, but for monitoring settings rows: a start
 * id, a row count and the caller's id and checksum pairs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetEntityMonitoringSettingsDifferenceForSyncRequest
    {
        [DataMember]
        public int EntityIDStart { get; set; }
        [DataMember]
        public int RowsToTake { get; set; }
        [DataMember]
        public List<EntityMonitoringSettingsRowToSync> EntityRowsToSync { get; set; }
    }
}
