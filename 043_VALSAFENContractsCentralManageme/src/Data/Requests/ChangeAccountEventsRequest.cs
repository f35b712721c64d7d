/*
 * Request naming an account whose events are changed, with an optional new entity id.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class ChangeAccountEventsRequest
    {
        /// <summary>
        /// IsRequired makes DataContractSerializer reject a message that lacks AccountName.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string AccountName { get; set; }
        [DataMember]
        public int? NewEntityId { get;  set; }
    }
}
