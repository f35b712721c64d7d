/*
 * Adds backup progress, state and fault reason to the common job session fields; the class is
 * abstract, so a concrete derived session is what gets serialized.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public abstract class BackupJobSessionContract : JobSessionContract
    {
        [DataMember] public BackupJobProgressContract Progress { get; set; }
        [DataMember] public BackupStatesContract BackupState { get; set; }

        [DataMember] public BackupFaultReasonResultContract FaultReason { get; set; }
    }
}
