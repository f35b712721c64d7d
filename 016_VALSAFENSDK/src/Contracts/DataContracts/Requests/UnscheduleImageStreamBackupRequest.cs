/*
 * Adds an optional list of task names to exclude, alongside the required account name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UnscheduleImageStreamBackupRequest : ScheduleWithAccountNameRequest
    {
        [DataMember(IsRequired = false)] public string[] ExcludedTasksNames { get; set; }
    }
}
