/*
 * Adds an optional policy id to the inherited, required account name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class ScheduleBackupPolicyLoadRequest : ScheduleLoadRequest
    {
        [DataMember] public string PolicyId { get; set; }
    }
}
