/*
 * Tracks a recovery job with count-and-size figures for total, completed, in-progress and failed
 * items, and per-file states reused from the backup namespace.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class RecoveryProgressContract
    {
        [DataMember] public CountAndSizeContract Total { get; set; }

        [DataMember] public CountAndSizeContract Completed { get; set; }

        [DataMember] public CountAndSizeContract InProgress { get; set; }

        [DataMember] public CountAndSizeContract Failed { get; set; }

        [DataMember] public FileStateContract[] FileStates { get; set; }
    }
}
