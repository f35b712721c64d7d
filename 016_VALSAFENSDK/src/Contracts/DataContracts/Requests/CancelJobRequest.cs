/*
 * Names the job to cancel; JobId is required, so null fails serialization.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class CancelJobRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string JobId { get; set; }
    }
}
