/*
 * Pairs a user name with an event count, as one row of error and warning statistics.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class ErrorWarningHistoryEventStats
    {
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public int EventsCount { get; set; }
    }
}
