/*
 * Requires a principal name; SkipIfExists is always written, even when false, and reads as false
 * when absent.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class ScheduleUpdateNotifierRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string PrincipalName { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = true)] public bool SkipIfExists { get; set; }
    }
}
