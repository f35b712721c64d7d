/*
 * Serializable request messages for setting backup schedules, arranged as a hierarchy over
 * AuthorizedRequest. Every request carries schedule logon info. Each concrete kind then inherits
 * either one task time or separate full and incremental task times, and only the image-stream
 * request adds a folder id.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
    [DataContract]
    public class SetBackupScheduleRequest : AuthorizedRequest
    {
        [DataMember]
        public BackupScheduleLogonInfoContract BackupScheduleLogonInfo { get; set; }
    }

    /// <summary>
    /// Base for backup kinds scheduled with two times; the baremetal, MSSql and Exchange requests
    /// derive from it and add no members of their own.
    /// </summary>
    [DataContract]
    public abstract class SetFullAndIncrementalBackupScheduleRequest : SetBackupScheduleRequest
    {
        [DataMember]
        public TaskTimeBaseContract IncrementalTaskTime { get; set; }

        [DataMember]
        public TaskTimeBaseContract FullTaskTime { get; set; }
    }

    /// <summary>
    /// Base for backup kinds scheduled with a single time; the online and image-stream requests
    /// derive from it.
    /// </summary>
    [DataContract]
    public abstract class SetSingleBackupScheduleRequest : SetBackupScheduleRequest
    {
        [DataMember]
        public TaskTimeBaseContract TaskTime { get; set; }
    }

    [DataContract]
    public class SetBaremetalBackupScheduleRequest : SetFullAndIncrementalBackupScheduleRequest
    {
    }

    [DataContract]
    public class SetImageStreamBackupScheduleRequest : SetSingleBackupScheduleRequest
    {
        [DataMember]
        public string FolderId { get; set; }
    }

    [DataContract]
    public class SetMSSqlBackupScheduleRequest : SetFullAndIncrementalBackupScheduleRequest
    {
    }

    [DataContract]
    public class SetOnlineBackupScheduleRequest : SetSingleBackupScheduleRequest
    {
    }

    [DataContract]
    public class SetExchangeBackupScheduleRequest : SetFullAndIncrementalBackupScheduleRequest
    {
    }
}
