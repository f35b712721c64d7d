/*
 * Common fields of every job session: ids, state, timing, progress and error text. The class is
 * abstract, so a member such as GetJobSessionResponse.JobSession holds a derived session, and the
 * KnownType list names which subtypes the serializer accepts there.
 */
using System;
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    /// <summary>
    /// A derived session left out of this list fails to serialize through a JobSessionContract
    /// member.
    /// </summary>
    [DataContract]
    [KnownType(typeof(OnlineBackupJobSessionContract))]
    [KnownType(typeof(RefreshRecoveryInfoJobSessionContract))]
    [KnownType(typeof(RecoveryJobSessionContract))]
    [KnownType(typeof(ScanNtfsVolumeJobSessionContract))]
    [KnownType(typeof(JobEventsContract))]
    [KnownType(typeof(RunUpdateHDMJobSessionContract))]
    public abstract class JobSessionContract
    {
        [DataMember] public string JobId { get; set; }

        [DataMember] public string AccountLogin { get; set; }

        [DataMember] public SessionStateContract State { get; set; }

        [DataMember] public DateTime CreatedUtc { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedUtc, so a session can report no start or completion time.
        /// </summary>
        [DataMember] public DateTime? StartedUtc { get; set; }

        [DataMember] public DateTime? CompletedUtc { get; set; }

        [DataMember] public float ProgressPercentage { get; set; }

        [DataMember] public string CurrentStage { get; set; }

        [DataMember] public bool IsProgressIndeterminate { get; set; }

        [DataMember] public string ErrorMessage { get; set; }
    }
}
