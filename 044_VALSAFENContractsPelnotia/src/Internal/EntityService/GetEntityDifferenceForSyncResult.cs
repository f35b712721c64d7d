/*
 * Returns the sync actions for one page and a nullable EntityIDEnd; the contract sets its own XML
 * namespace, which both sides must share.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract(Namespace="dorbevex.com")]
    public class GetEntityDifferenceForSyncResult
    {
        [DataMember]
        public List<EntityRowSyncAction> EntityRowSyncActions { get; set; }

        [DataMember]
        public int? EntityIDEnd { get; set; }
    }
}
