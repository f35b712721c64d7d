/*
 * Sends one entity id with the checksum the caller holds for that entity's monitoring settings
 * row.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    public class EntityMonitoringSettingsRowToSync
    {
        [DataMember]
        public int EntityID { get; set; }

        [DataMember]
        public int SyncCheckSum { get; set; }
    }
}
