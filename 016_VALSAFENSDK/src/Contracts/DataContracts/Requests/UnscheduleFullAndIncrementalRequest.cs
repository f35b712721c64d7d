/*
 * Adds required schedule types to the account-name request; the enum's default value cannot be
 * serialized, since defaults are not emitted.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UnscheduleFullAndIncrementalRequest : ScheduleWithAccountNameRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public BackupScheduleTypes TypesOfTheSchedulesToDelete { get; set; }
    }
}
