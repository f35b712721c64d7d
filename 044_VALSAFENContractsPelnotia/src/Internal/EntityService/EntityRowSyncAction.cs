/*
 * One entity row sent back for syncing: status, type, managed flag, optional parent id and a
 * one-char SyncAction. Like the row types it pairs with, it lacks [DataContract].
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    public class EntityRowSyncAction
    {
        [DataMember]
        public int EntityID { get; set; }

        [DataMember]
        public int EntityStatusId { get; set; }
        
        [DataMember]
        public int EntityTypeID { get; set; }
        
        [DataMember]
        public bool IsManaged { get; set; }
        
        [DataMember]
        public int? ParentEntityID { get; set; }

        [DataMember]
        public char SyncAction { get; set; }
    }
}
