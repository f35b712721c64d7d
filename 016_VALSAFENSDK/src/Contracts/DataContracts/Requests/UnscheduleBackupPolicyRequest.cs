/*
 * Adds an optional list of policy ids to leave out when unscheduling.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UnscheduleBackupPolicyRequest : ScheduleWithAccountNameRequest
    {
        [DataMember(IsRequired = false)] public string[] ExcludedPoliciesIds { get; set; }
    }
}
