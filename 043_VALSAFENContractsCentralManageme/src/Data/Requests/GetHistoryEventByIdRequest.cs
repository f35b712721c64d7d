/*
 * Request for one history event, chosen by its 64-bit EventId and sent with an authentication
 * token.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class GetHistoryEventByIdRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public long EventId { get; set; }
    }
}
