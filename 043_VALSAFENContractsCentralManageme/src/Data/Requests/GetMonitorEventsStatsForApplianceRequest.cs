/*
 * Request for event statistics, naming appliances by Guid and entities by int id; the matching
 * response type holds ApplianceEventStat entries.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class GetMonitorEventsStatsForApplianceRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }
        [DataMember]
        public Guid[] ApplianceIds { get; set; }
        [DataMember]
        public int[] EntityIds { get; set; }
    }
}
