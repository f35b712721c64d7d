/*
 * Names one history event to push; here EventId is an int, not a long.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class PushHistoryEventToConnectWiseRequest
    {
        [DataMember]
        public int EventId { get; set; }
    }
}
