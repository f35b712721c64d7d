/*
 * Ping reply carrying one optional message string, null when the element is absent.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.WebAPI.PartnerSpecific.VellaDor.DataContracts
{
    [DataContract]
    public class PingResponse
    {
        [DataMember] public string Message { get; set; }
    }
}
