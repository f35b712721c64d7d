/*
 * Asks for delayed tickets in batches whose size is PackSize.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetConnectWiseDelayedTicketsRequest
    {
        [DataMember]
        public int PackSize { get; set; }
    }
}
