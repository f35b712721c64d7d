/*
 * Result of pushing a history event: an error message, error details and a single TicketId string.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class PushHistoryEventToConnectWiseResponse
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string ErrorDetails { get; set; }

        [DataMember]
        public string TicketId { get; set; }
    }
}
