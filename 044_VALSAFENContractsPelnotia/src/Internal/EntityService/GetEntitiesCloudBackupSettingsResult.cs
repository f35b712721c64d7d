/*
 * Result holding a list of per-entity cloud backup settings; Data stays null if the member is
 * absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetEntitiesCloudBackupSettingsResult
    {
        [DataMember]
        public List<EntityCloudBackupSettings> Data { get; set; }
    }
}
