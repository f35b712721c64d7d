/*
 * Carries counters for a backup job as count-and-size pairs, plus per-file states. The KnownType
 * attribute lets a serialized OnlineBackupJobProgressContract, which adds one counter, stand
 * wherever this base type is declared, such as BackupJobSessionContract.Progress.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [KnownType(typeof(OnlineBackupJobProgressContract))]
    [DataContract]
    public class BackupJobProgressContract
    {
        [DataMember] public CountAndSizeContract Failed { get; set; }

        [DataMember] public CountAndSizeContract Uploaded { get; set; }

        [DataMember] public CountAndSizeContract Unchanged { get; set; }

        [DataMember] public CountAndSizeContract Total { get; set; }

        [DataMember] public CountAndSizeContract BackupSet { get; set; }

        [DataMember] public CountAndSizeContract Modified { get; set; }

        [DataMember] public FileStateContract[] FileStates { get; set; }
    }
}
