/*
 * Base for schedule requests needing an account name, which is required and cannot serialize as
 * null.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class ScheduleWithAccountNameRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string AccountName { get; set; }
    }
}
