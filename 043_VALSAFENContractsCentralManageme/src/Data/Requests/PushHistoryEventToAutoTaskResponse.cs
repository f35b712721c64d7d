/*
 * Result of pushing a history event: an error message, error details and a list of ticket strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class PushHistoryEventToAutoTaskResponse
    {
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public string ErrorDetails { get; set; }
        [DataMember]
        public List<string> Tickets { get; set; }

        /// <summary>
        /// A new instance gets an empty Tickets list, but DataContractSerializer skips
        /// constructors, so a deserialized instance holds whatever the message supplies.
        /// </summary>
        public PushHistoryEventToAutoTaskResponse()
        {
            Tickets = new List<string>();
        }
    }
}
