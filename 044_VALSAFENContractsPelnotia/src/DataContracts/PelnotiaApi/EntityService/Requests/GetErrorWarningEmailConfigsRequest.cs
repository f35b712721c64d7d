/*
 * Request listing the entity ids whose error and warning e-mail configurations are wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.EntityService.Requests
{
    [DataContract]
    public class GetErrorWarningEmailConfigsRequest
    {
        [DataMember] // entity_id list
        public List<int> EventEntityIds { get; set; }
    }
}
