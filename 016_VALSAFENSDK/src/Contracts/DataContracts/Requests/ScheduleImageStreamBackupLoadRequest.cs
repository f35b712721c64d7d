/*
 * Adds an optional folder id to the inherited, required account name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class ScheduleImageStreamBackupLoadRequest : ScheduleLoadRequest
    {
        [DataMember] public string FolderId { get; set; }
    }
}
