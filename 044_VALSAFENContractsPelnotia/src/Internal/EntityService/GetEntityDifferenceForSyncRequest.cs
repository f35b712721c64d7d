/*
 * Pages through entity rows using a start id and a row count. It also sends the caller's id and
 * checksum pairs for comparison.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetEntityDifferenceForSyncRequest
    {
        [DataMember]
        public int EntityIDStart { get; set; }
        [DataMember]
        public int RowsToTake { get; set; }
        [DataMember]
        public List<EntityRowToSync> EntityRowsToSync { get; set; }
    }
}
