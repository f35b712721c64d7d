/*
 * Names one history event to push, by its 64-bit EventId.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class PushHistoryEventToAutoTaskRequest
    {
        [DataMember]
        public long EventId { get; set; }
    }
}
