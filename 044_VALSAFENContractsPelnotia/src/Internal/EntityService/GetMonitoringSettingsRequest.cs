/*
 * Lists the entity ids whose MonitoringSettings are wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetMonitoringSettingsRequest
    {
        [DataMember]
        public List<int> EntityIds { get; set; }
    }
}
