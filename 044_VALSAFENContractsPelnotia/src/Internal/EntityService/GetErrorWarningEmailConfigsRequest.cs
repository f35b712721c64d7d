/*
 * Serializable request listing event entity ids; the list is optional, so a message without it
 * deserializes with EventEntityIds left null.
 */
#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService {
    
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class GetErrorWarningEmailConfigsRequest {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<int> EventEntityIds {
            get;
            set;
        }
    }
}
