/*
 * Response wrapping a single HistoryEvent; despite the plural name, HistoryEventsData holds one
 * event, not a list.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Responses
{
    [DataContract]
    public class GetHistoryEventByIdResponse
    {
        [DataMember]
        public HistoryEvent HistoryEventsData { get; set; }
    }
}
