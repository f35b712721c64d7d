/*
 * Selects one job session by id; JobId is required and cannot serialize as null.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class GetJobSessionRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string JobId { get; set; }
    }
}
