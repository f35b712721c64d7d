/*
 * Identifies one stored file version by file and delta ids, with creation time and byte size;
 * RecoveryFileContract points to one.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class FileVersionContract
    {
        [DataMember] public string FileId { get; set; }
        [DataMember] public string DeltaId { get; set; }
        [DataMember] public DateTime CreatedAt { get; set; }
        [DataMember] public long SizeBytes { get; set; }
    }
}
