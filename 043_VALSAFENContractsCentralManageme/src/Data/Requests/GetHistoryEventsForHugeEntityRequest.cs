/*
 * Request for history events of several entities at once, narrowed by an EventFilter, sent with a
 * token and a SkipTotalNumberCalculation flag.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class GetHistoryEventsForHugeEntityRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }
        [DataMember]
        public int[] EntityIds { get; set; }
        [DataMember]
        public EventFilter Filter { get; set; }
        [DataMember]
        public bool SkipTotalNumberCalculation { get; set; }
    }
}
