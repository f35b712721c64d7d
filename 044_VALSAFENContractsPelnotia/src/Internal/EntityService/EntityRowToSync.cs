/*
 * Sends one entity id with the checksum the caller holds for that row, so the other side can
 * compare.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    public class EntityRowToSync
    {
        [DataMember]
        public int EntityID { get; set; }
        
        [DataMember]
        public int SyncCheckSum { get; set; }
    }
}
