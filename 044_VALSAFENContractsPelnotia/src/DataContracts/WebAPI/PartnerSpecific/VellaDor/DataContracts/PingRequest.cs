/*
 * Empty data contract, so it serializes as an element without children.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.WebAPI.PartnerSpecific.VellaDor.DataContracts
{
    [DataContract]
    public class PingRequest
    {
     
    }
}
