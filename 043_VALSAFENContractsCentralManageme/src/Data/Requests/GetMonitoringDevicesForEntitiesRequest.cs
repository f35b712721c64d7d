/*
 * Request for the monitoring devices of a list of entity ids, narrowed by an EventFilter and sent
 * with a token and a culture name.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class GetMonitoringDevicesForEntitiesRequest
    {
        [DataMember]
        public int[] EntityIds { get; set; }

        [DataMember]
        public EventFilter Filter { get; set; }

        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public string CultureName { get; set; }
    }
}
